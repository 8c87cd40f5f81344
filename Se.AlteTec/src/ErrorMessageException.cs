using System;
using System.Windows.Forms;

namespace Se.AlteTec {

	
	/// <summary>
	/// Carries a title and an icon, so that a caller can show the error in a message box.
	/// </summary>
	public class ErrorMessageException : ApplicationException {
		private string				_title = null;
		private MessageBoxIcon		_messageBoxIcon = MessageBoxIcon.Error;

		/// <summary>
		/// Specifies whether this exception originated from a system exception
		/// that should be outputeted usually as a red locked error icon
		/// or a user configuration error that may be recovered from.
		/// </summary>
		/// <param name="title">A string specifying the title of the exception when 
		/// shown in a MessageBox.</param>
		/// <param name="message"></param>
		/// <param name="messageBoxIcon"></param>
		/// <param name="innerException"></param>
		public ErrorMessageException(string title, string message, MessageBoxIcon messageBoxIcon, Exception innerException) : base(message, innerException) {
			this._title = title;
			this._messageBoxIcon = messageBoxIcon;
		}
		
		/// <summary>
		/// Specifies whether this exception originated from a system exception
		/// that should be outputeted usually as a red locked error icon
		/// or a user configuration error that may be recovered from.
		/// </summary>
		/// <param name="title">A string specifying the title of the exception when 
		/// shown in a MessageBox.</param>
		/// <param name="message"></param>
		/// <param name="messageBoxIcon"></param>
		public ErrorMessageException(string title, string message, MessageBoxIcon messageBoxIcon) : this(title, message, messageBoxIcon, null) {
		}
		
		public ErrorMessageException(string title, string message, Exception innerException) : this(title, message, MessageBoxIcon.Error, innerException) {
		}
		
		public ErrorMessageException(string title, string message) : this(title, message, MessageBoxIcon.Error) {
		}

		/// <summary>
		/// Specifies whether this exception originated from a system exception
		/// that should be outputeted usually as a red locked error icon
		/// or a user configuration error that may be recovered from.
		/// </summary>
		/// <param name="title">A string specifying the title of the exception when 
		/// shown in a MessageBox.</param>
		/// <param name="messageBoxIcon"></param>
		/// <param name="innerException"></param>
		public ErrorMessageException(string title, MessageBoxIcon messageBoxIcon, Exception innerException) : base(innerException.Message, innerException) {
			this._title = title;
			this._messageBoxIcon = messageBoxIcon;
		}
		
		public ErrorMessageException(string title, Exception innerException) : this(title, MessageBoxIcon.Error, innerException) {
		}
		
		/// <summary>
		/// A string containing the title of this Exception
		/// </summary>
		public string Title {
			get {return this._title;}
			set {this._title = value;}
		}

		/// <summary>
		/// Gets or sets the MessageBoxIcon for this exception.
		/// </summary>
		public MessageBoxIcon MessageBoxIcon {
			get {return this._messageBoxIcon;}
			set {this._messageBoxIcon = value;}
		}

		/// <summary>
		/// Pops a messagebox with the messaage and an icon specified
		/// for this message. Will display with OK button.
		/// </summary>
		/// <returns></returns>
		public DialogResult ShowErrorMessage() {
			// The message box is modal, so this call blocks until the user presses OK.
			return MessageBox.Show(this.Message, Title, MessageBoxButtons.OK, this.MessageBoxIcon);
		}
	}
}
