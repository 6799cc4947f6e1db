using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils.ExceptionLogger
{
	/// <summary>
	/// Logs errors to a text file beside the exe, keeping at most ErrorLogLength lines
	/// </summary>
	public class TextFileLogger : LoggerImplementation
	{
		/// <summary>
		/// Appends the dated error to the log file and drops its oldest lines past ErrorLogLength
		/// </summary>
		/// <param name="error">Error to be logged</param>
		public override void LogError(string error)
		{
			string logPath = Path.Combine(Application.StartupPath, "ErrorLog.txt");
			List<string> lines = new List<string>();
			if (File.Exists(logPath))
			{
				lines.AddRange(File.ReadAllLines(logPath));
			}
			lines.AddRange((DateTime.Now.ToString() + " " + error).Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None));

			int maxLines;
			if (int.TryParse(ConfigurationManager.AppSettings["ErrorLogLength"], out maxLines) && lines.Count > maxLines)
			{
				lines.RemoveRange(0, lines.Count - maxLines);
			}
			File.WriteAllLines(logPath, lines.ToArray());
		}
	}
}
