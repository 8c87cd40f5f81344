using System;

namespace Se.AlteTec.Event
{
	/// <summary>
	/// EventArgs created strictly for showing a message in a log window or similar
	/// and with a level indicator for which kind of reaction a user is intended to have
	/// </summary>
	public class MessageEventArgs : EventArgs
	{
		private string _message;
		private object _argument;
		private int _level;

		/// <summary>
		/// The message itself
		/// </summary>
		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}
		/// <summary>
		/// Priority level
		/// </summary>
		public int Level
		{
			get { return _level; }
			set { _level = value; }
		}

		/// <summary>
		/// Defaults to true, and the constructors without endOfMessage pass true as well.
		/// </summary>
		private bool _endOfMessage = true;
		/// <summary>
		/// Is set to true if this message is the last in a line of messages
		/// Will set to true by default.
		/// </summary>
		public bool EndOfMessage
		{
			get { return _endOfMessage; }
			set { _endOfMessage = value; }
		}

		/// <summary>
		/// Optional argument
		/// </summary>
		public object Argument
		{
			get { return _argument; }
			set { _argument = value; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message to send</param>
		public MessageEventArgs(string message) : this(message, 0)
		{  }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <param name="level">Level of the message</param>
		public MessageEventArgs(string message, int level) : this(message, level, true)
		{  }
        
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <param name="level">Level of the message</param>
		public MessageEventArgs(string message, MessageImportance level) : this(message, (int) level)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="endOfMessage"></param>
		public MessageEventArgs(string message, bool endOfMessage) : this(message, 0, endOfMessage)
		{  }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		public MessageEventArgs(string message, MessageImportance level, bool endOfMessage) : this(message, (int) level, endOfMessage)
		{  }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		public MessageEventArgs(string message, int level, bool endOfMessage) : this(message, level, endOfMessage, null)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		/// <param name="argument"></param>
		public MessageEventArgs(string message, MessageImportance level, bool endOfMessage, object argument) : this(message, (int) level, endOfMessage, argument)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		/// <param name="argument"></param>
		public MessageEventArgs(string message, int level, bool endOfMessage, object argument)
		{
			_message = message;
			_level = level;
			_endOfMessage = endOfMessage;
			_argument = argument;
		}
    
		/// <summary>
		/// Checks whether the EventArgs Level is equal to the proposed value
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public bool EqualsImportance( MessageImportance level )
		{
			// Compares the raw integer level, so levels set from ints outside the enum can still
			// match or miss.
			return (int) level == Level;
		}

		/// <summary>
		/// Checks wether the EventArgs Level is greater or equal the proposed value
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public bool IsOfImportance( MessageImportance level )
		{
			// Treats a higher level as more important; anything at or above the given level
			// matches.
			return Level >= (int) level;
		}

	}

	/// <summary>
	/// A message that is sent by a BackgroundWorker.
	/// </summary>
	public class BackgroundWorkerMessage : MessageEventArgs
	{
		/// <summary>
		/// Starts as Invalid until a sender sets a type.
		/// </summary>
		private MessageTypes _messageType = MessageTypes.Invalid;
		/// <summary>
		/// The type of message.
		/// </summary>
		public MessageTypes MessageType
		{
			get { return _messageType; }
			set { _messageType = value; }
		}

		private string _title;
		/// <summary>
		/// Typically used with progress messages to pass a title for the step (pass in Message).
		/// </summary>
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		private bool _success;
		/// <summary>
		/// Indicates if we were successful in done steps.
		/// </summary>
		public bool Success
		{
			get { return _success; }
			set { _success = value; }
		}

		private int _progressMaxValue;
		/// <summary>
		/// Inditates maximum limit for the UI.
		/// </summary>
		public int ProgressMaxValue
		{
			get { return _progressMaxValue; }
			set { _progressMaxValue = value; }
		}

		private int _progressCurrentValue;
		/// <summary>
		/// The current progress value as limited by <see cref="ProgressMaxValue"/>.
		/// </summary>
		public int ProgressCurrentValue
		{
			get { return _progressCurrentValue; }
			set { _progressCurrentValue = value; }
		}

		public BackgroundWorkerMessage() : this(null)
		{
		}

		public BackgroundWorkerMessage(string message) : base(message)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <param name="level">Level of the message</param>
		public BackgroundWorkerMessage(string message, int level) : this(message, level, true)
		{  }
        
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <param name="level">Level of the message</param>
		public BackgroundWorkerMessage(string message, MessageImportance level) : this(message, (int) level)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="endOfMessage"></param>
		public BackgroundWorkerMessage(string message, bool endOfMessage) : this(message, 0, endOfMessage)
		{  }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		public BackgroundWorkerMessage(string message, MessageImportance level, bool endOfMessage) : this(message, (int) level, endOfMessage)
		{  }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		public BackgroundWorkerMessage(string message, int level, bool endOfMessage) : this(message, level, endOfMessage, null)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		/// <param name="argument"></param>
		public BackgroundWorkerMessage(string message, MessageImportance level, bool endOfMessage, object argument) : this(message, (int) level, endOfMessage, argument)
		{  }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="level"></param>
		/// <param name="endOfMessage"></param>
		/// <param name="argument"></param>
		public BackgroundWorkerMessage(string message, int level, bool endOfMessage, object argument) : base(message, level, endOfMessage, argument)
		{}
    
	}

	/// <summary>
	/// An event argument used for the QuestionEvent
	/// </summary>
	public class QuestionArgs : EventArgs
	{
		private string _question;
		/// <summary>
		/// The question posed
		/// </summary>
		public string Question
		{
			get { return _question; }
		}

		/// <summary>
		/// Stays None until a subscriber or ShowMessageBox sets it.
		/// </summary>
		private QuestionAnswer _answer = QuestionAnswer.None;

		/// <summary>
		/// The answer given by the subscriber on the event
		/// </summary>
		public QuestionAnswer Answer
		{
			get { return _answer; }
			set { _answer = value; }
		}

		private QuestionAnswer _possibleAnswers;
		/// <summary>
		/// The possible answers that can be given on the question.
		/// Constants can be 'comma'-combined to represent more
		/// than one choice on a question
		/// </summary>
		public QuestionAnswer PossibleAnswers
		{
			get { return _possibleAnswers; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="question"></param>
		/// <param name="possibleAnswers"></param>
		public QuestionArgs( string question, QuestionAnswer possibleAnswers)
		{
			_question = question;
			_possibleAnswers = possibleAnswers;
		}

		/// <summary>
		/// Shows a message box that creates controls in a BWMessageBox typed
		/// messageboxManager based on possible answers. These controls are
		/// recognized again in a parser to be nicely translated.
		/// </summary>
		/// <param name="owner"></param>
		public void ShowMessageBox( System.Windows.Forms.IWin32Window owner )
		{
			Windows.Forms.MessageBoxEx mb = Windows.Forms.MessageBoxExManager.CreateMessageBox( null );
			mb.Caption = "Question";
			mb.Text = Question;
			mb.Icon = Windows.Forms.MessageBoxExIcon.Question;

			// PossibleAnswers is used as a flag set; a button is added for each answer that is set.
			if ( (PossibleAnswers & QuestionAnswer.Yes) > 0 )
				CreateButton( mb, "Yes", QuestionAnswer.Yes );
			if ( (PossibleAnswers & QuestionAnswer.YesToAll) > 0 )
				CreateButton( mb, "Yes to all", QuestionAnswer.YesToAll );
			if ( (PossibleAnswers & QuestionAnswer.No) > 0 )
				CreateButton( mb, "No", QuestionAnswer.No );
			if ( (PossibleAnswers & QuestionAnswer.NoToAll) > 0 )
				CreateButton( mb, "No to all", QuestionAnswer.NoToAll );
			if ( (PossibleAnswers & QuestionAnswer.Cancel) > 0 )
				CreateButton( mb, "Cancel", QuestionAnswer.Cancel );

			string answer = mb.Show( owner );
			// The returned string is parsed back into QuestionAnswer, which relies on each
			// button's value being the enum member name set in CreateButton.
			Answer = (QuestionAnswer) Enum.Parse( typeof(QuestionAnswer), answer );
		}

		private void CreateButton( Windows.Forms.MessageBoxEx mb, string text, QuestionAnswer answer )
		{
			Windows.Forms.MessageBoxExButton button = new Windows.Forms.MessageBoxExButton();
			button.Text = text;
			// The answer name is stored as the button value so Enum.Parse can map the click back
			// to the answer.
			button.Value = answer.ToString();
			mb.AddButton( button );
		}
	}

}
