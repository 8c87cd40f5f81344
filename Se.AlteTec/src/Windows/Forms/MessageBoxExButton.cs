/*
 * Holds the settings of one button: its shown text, a value string, help text and whether it acts
 * as the cancel button. Each property is a plain get/set over a field that starts as null or
 * false, with no checks.
 */
namespace Se.AlteTec.Windows.Forms
{
	/// <summary>
	/// Summary description for MessageBoxExButton.
	/// </summary>
	public class MessageBoxExButton
	{
		#region Class Data
		private string _text = null;
		private string _value = null;
		private string _helpText = null;
		private bool _isCancelButton = false;
		#endregion

		#region Properties
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public string HelpText
		{
			get { return _helpText; }
			set { _helpText = value; }
		}

		public bool IsCancelButton
		{
			get { return _isCancelButton; }
			set { _isCancelButton = value; }
		}
		#endregion

		#region Constructor
		public MessageBoxExButton()
		{
		}
		#endregion
	}
}
