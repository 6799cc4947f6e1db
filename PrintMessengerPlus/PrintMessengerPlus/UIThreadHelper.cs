using System;
using System.Windows.Forms;

namespace PrintMessengerPlus
{
	/// <summary>
	/// Provides a private static delegate for easily sending a message string back to the UI thread for the Control object that is called on.
	/// </summary>
	public static class UIThreadHelper
	{
		/// <summary>
		/// Delegate prototype method for showing the input message.
		/// </summary>
		/// <param name="messageToShow">The message string to show.</param>
		private delegate void ShowMessageDelegate(String messageToShow);

		/// <summary>
		/// Delegate prototype method for showing the input message with caption.
		/// </summary>
		/// <param name="messageToShow">The message string to show.</param>
		/// <param name="captionToUse">The caption string to show.</param>
		private delegate void ShowMessageWithCaptionDelegate(String messageToShow, String captionToUse);

		/// <summary>
		/// The "ShowMessageDelegate" that is defined within the static constructor.
		/// </summary>
		private static ShowMessageDelegate ms_smd;

		/// <summary>
		/// The "ShowMessageWithCaptionDelegate" that is defined within the static constructor.
		/// </summary>
		private static ShowMessageWithCaptionDelegate ms_smcd;

		/// <summary>
		/// Default static constructor for initializing the private static delegates.
		/// </summary>
		static UIThreadHelper() {
			// Both delegates are built once so every call hands Invoke the same instance.
			ms_smd = delegate (String m) {
				MessageBox.Show(m);
			};
			ms_smcd = delegate (String m, String c) {
				MessageBox.Show(m, c);
			};
		}

		/// <summary>
		/// Shows the input message within a MessageBox object if the input Control, "c", is valid, on the UI thread.
		/// </summary>
		/// <param name="c">The System.Windows.Forms.Control to use.</param>
		/// <param name="message">The message string to show.</param>
		public static Boolean ShowMessageBox(Control c, String message) {
			Boolean shown = false;
			// Null, empty and whitespace-only messages return false without touching the control.
			if (String.IsNullOrWhiteSpace(message)) {
				return false;
			}
			else {
				if (c != null && message != null) {
					try {
						// Invoke blocks until the UI thread has run the delegate, so the
						// MessageBox is modal there and this call returns only after the user
						// closes it.
						c.Invoke(ms_smd, message);
						shown = true;
					}
					catch { }
				}
				// True only when Invoke returned without throwing.
				return shown;
			}
		}

		/// <summary>
		/// Shows the input message within a MessageBox object with the input caption if the input Control, "c", is valid, on the UI thread.
		/// </summary>
		/// <param name="c">The System.Windows.Forms.Control to use.</param>
		/// <param name="message">The message string to show.</param>
		/// <param name="caption">The caption string to show.</param>
		public static Boolean ShowMessageBox(Control c, String message, String caption) {
			Boolean shown = false;
			if (String.IsNullOrWhiteSpace(message)) {
				return false;
			}
			else {
				if (c != null && message != null) {
					try {
						// A null caption is passed through unchanged; only the message is checked.
						c.Invoke(ms_smcd, message, caption);
						shown = true;
					}
					catch { }
				}
				return shown;
			}
		}

	}
}
