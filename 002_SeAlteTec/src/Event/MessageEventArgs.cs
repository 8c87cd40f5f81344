using System;

namespace Se.AlteTec.Event {
	/// <summary>
	/// Arguments for generic message event
	/// </summary>
	/// <remarks>
	/// This type shouldn't exist, but the main idea is to have a generic protocol for standard 
	/// notification of evaluation process. Multiple applications instances should know how to
	/// notify update evaluation process event, without refering to specific implementations.
	/// </remarks>
	public class MessageEventArgs : EventArgs {
		private string _message;
		/// <summary>
		/// Defaults to true, so a message counts as complete unless a caller marks it otherwise.
		/// </summary>
		private bool _endOfMessage = true;
		/// <summary>
		/// Holds a MessageImportance value stored as an int, so levels outside the enum are also
		/// accepted.
		/// </summary>
		private int _level;
		private object _argument;

		public string Message {
			get { return _message; }
			set { _message = value; }
		}

		public int Level {
			get { return _level; }
			set { _level = value; }
		}

		public bool EndOfMessage {
			get { return _endOfMessage; }
			set { _endOfMessage = value; }
		}

		public object Argument {
			get { return _argument; }
			set { _argument = value; }
		}

		public MessageEventArgs(string message) : this(message, 0) {
		}

		public MessageEventArgs(string message, int level) : this(message, level, true) {
		}

		public MessageEventArgs(string message, MessageImportance level) : this(message, (int)level) {
		}

		public MessageEventArgs(string message, bool endOfMessage) : this(message, 0, endOfMessage) {
		}

		public MessageEventArgs(string message, MessageImportance level, bool endOfMessage) : this(message, (int)level, endOfMessage) {
		}

		public MessageEventArgs(string message, int level, bool endOfMessage) : this(message, level, endOfMessage, null) {
		}

		public MessageEventArgs(string message, MessageImportance level, bool endOfMessage, object argument) : this(message, (int)level, endOfMessage, argument) {
		}

		/// <summary>
		/// Every other constructor ends here; when omitted, level defaults to 0, endOfMessage to
		/// true and argument to null.
		/// </summary>
		public MessageEventArgs(string message, int level, bool endOfMessage, object argument) {
			_message = message;
			_level = level;
			_endOfMessage = endOfMessage;
			_argument = argument;
		}

		public bool EqualsImportance(MessageImportance level) {
			return ((int)level) == this.Level;
		}

		public bool IsOfImportance(MessageImportance level) {
			// Threshold test: true for this level and any higher one, unlike EqualsImportance,
			// which needs an exact match.
			return this.Level >= (int)level;
		}

	}
}
