using System;

namespace Se.AlteTec.Event {
	/// <summary>
	/// event handler for MessageEventArgs
	/// </summary>
	public delegate void MessageEventHandler(object sender, MessageEventArgs e);

	/// <summary>
	/// Enum containging flags defining the importance of Messages
	/// </summary>
	public enum MessageImportance {
		Normal = 0,
		Warning = 1,
		/// <summary>
		/// Negative values rank below Normal and positive values above it, so importance can be
		/// compared by number.
		/// </summary>
		Information = -1,
		Critical = 2,
		Supplemental = -2
	};
	
	/// <summary>
	/// Enum of possible MessageTypes in MessageEventArgs
	/// </summary>
	public enum MessageTypes {
		/// <summary>
		/// Single bits, so types can be combined and tested with masks.
		/// </summary>
		ProgressMessage = 0x0001,
		TextMessage = 0x0002,
		ErrorMessage = 0x0004,
		InstallationStepStart = 0x0008,
		InstallationStepFinish = 0x0010,
		FatalError = 0x0020,
		ProgressStart = 0x0040,
		EndInstallationQuestion = 0x0080,
		OperationStarted = 0x0100,
		OperationDone = 0x0200,
		OperationErrorOccured = 0x0400,
		ProgressValueChange = 0x0800,
		ProgressMaxValueChange = 0x1000,
		MessageBoxWarning = 0x2000,
		MessageBoxError = 0x4000,

		/// <summary>
		/// Sets every bit 0x01 to 0x80, so a mask test against it matches every type up to
		/// EndInstallationQuestion.
		/// </summary>
		Invalid = 0x00FF
	}

}
