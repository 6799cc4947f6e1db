namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils.ExceptionLogger
{
	/// <summary>
	/// Abstract class for logging implementations
	/// </summary>
	public abstract class LoggerImplementation
	{
		/// <summary>
		/// This method stores the log information
		/// </summary>
		/// <param name="error">Error to be logged</param>
		public abstract void LogError(string error);
	}
}
