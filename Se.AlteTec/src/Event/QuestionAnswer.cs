using System;

namespace Se.AlteTec.Event
{
	/// <summary>
	/// represent typesafeenums for flags to match answers correctly
	/// </summary>
	[Flags]
	public enum QuestionAnswer {
		None = 0x00,
		Yes = 0x01,
		YesToAll = 0x02,
		No = 0x04,
		NoToAll = 0x08,
		Cancel = 0x10,
		/// <summary>
		/// Combined values are unions of the single flags; test answers with a mask rather than
		/// with equality.
		/// </summary>
		YesNo = Yes | No,
		YesNoCancel = Yes | No | Cancel,
		YesYesToAllNo = Yes | YesToAll | No,
		YesYesToAllNoCancel = Yes | YesToAll | No | Cancel,
		YesYesToAllNoNoToAllCancel = Yes | YesToAll | No | NoToAll | Cancel
	}
}
