using System;
using System.Collections.Generic;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils.ExceptionLogger
{
	/// <summary>
	/// Hands each exception to every logging implementation added
	/// </summary>
	public class ExceptionLogger
	{
		private List<LoggerImplementation> loggers = new List<LoggerImplementation>();

		/// <summary>
		/// How the user is told of a logged exception; Silent shows nothing
		/// </summary>
		public NotificationType NotificationType { get; set; }

		/// <summary>
		/// Adds a logging implementation
		/// </summary>
		/// <param name="logger">Logger to be used</param>
		public void AddLogger(LoggerImplementation logger)
		{
			loggers.Add(logger);
		}

		/// <summary>
		/// Logs the exception's text with every logger added
		/// </summary>
		/// <param name="ex">Exception</param>
		public void LogException(Exception ex)
		{
			foreach (LoggerImplementation logger in loggers)
			{
				logger.LogError(ex.ToString());
			}
		}
	}
}
