using System.Windows.Forms;

namespace Se.AlteTec.Windows.Forms {
	#region Support enums

	/// <summary>
	/// Specifies the buttons that will be displayed by the MessageBoxEx.
	/// </summary>
	public enum MessageBoxExButtons {
		/// <summary>Default button</summary>
		Ok = 0x00000000,
		/// <summary>Cancel button</summary>
		Cancel = 0x00000001,
		/// <summary>Yes button</summary>
		Yes = 0x00000002,
		/// <summary>No button</summary>
		No  = 0x00000004,
		/// <summary>Abort button</summary>
		Abort = 0x00000008,
		/// <summary>Retry button</summary>
		Retry = 0x00000010,
		/// <summary>Ignore button</summary>
		Ignore = 0x00000020
	}

	/// <summary>
	/// Specifies the type of timeout result
	/// </summary>
	public enum TimeoutResult {
		/// <summary>Default button pressed</summary>
		Default,
		/// <summary>Cancel button pressed</summary>
		Cancel,
		/// <summary>Timed out</summary>
		Timeout
	}

	/// <summary>
	/// Specifies the type of icon that is displayed in the MessageBoxEx.
	/// </summary>
	public enum MessageBoxExIcon {
		/// <summary>
		/// Values run from 0 to 8 in a fixed order; appending keeps existing numbers valid.
		/// </summary>
		None        = 0,
		Asterisk    = 1,
		Error       = 2,
		Exclamation = 3,
		Hand        = 4,
		Information = 5,
		Question    = 6,
		Stop        = 7,
		Warning     = 8
	}

	/// <summary>
	/// Return codes from buttons pressed on MessageBoxEx.
	/// </summary>
	public struct MessageBoxExResult {
		/// <summary>Ok</summary>
		public const string Ok      = "Ok";
		/// <summary>Cancel</summary>
		public const string Cancel  = "Cancel";
		/// <summary>Yes</summary>
		public const string Yes     = "Yes";
		/// <summary>No</summary>
		public const string No      = "No";
		/// <summary>Abort</summary>
		public const string Abort   = "Abort";
		/// <summary>Retry</summary>
		public const string Retry   = "Retry";
		/// <summary>Ignore</summary>
		public const string Ignore  = "Ignore";
		/// <summary>Timeout</summary>
		public const string Timeout = "Timeout";
	}
	#endregion
}
