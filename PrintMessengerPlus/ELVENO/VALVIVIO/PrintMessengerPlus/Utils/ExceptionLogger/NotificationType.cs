namespace ELVENO.VALVIVIO.PrintMessengerPlus.Utils.ExceptionLogger
{
	/// <summary>
	/// How the user is told of a logged exception
	/// </summary>
	public enum NotificationType
	{
		/// <summary>
		/// The exception is logged and nothing is shown
		/// </summary>
		Silent
	}
}
