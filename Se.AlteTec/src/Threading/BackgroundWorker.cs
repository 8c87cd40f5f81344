/*
 * Runs DoWork handlers on a background thread and reports progress, completion, messages and
 * questions through events. RunWorkerAsync starts a monitor thread. The monitor creates the worker
 * thread, reports 0, polls until the worker ends, reports 100, then clears IsWorking. The worker
 * raises DoWork, then RunWorkerCompleted with any exception that DoWork threw. Cancellation is
 * cooperative: CancelAsync only sets a flag that handlers read. The nested LocalProgress chain,
 * keyed by calling method name, turns per-level counts into one overall percentage.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Se.AlteTec.Event;

namespace Se.AlteTec.Threading
{
	/// <summary>
	/// Summary description for BackgroundWorker.
	/// </summary>
	public class BackgroundWorker : Component
	{
		#region internal data storage
		/// <summary>
		/// Set by CancelAsync and reset by each RunWorkerAsync; callers only see it through
		/// CancellationPending.
		/// </summary>
		private bool _cancellationPending = false;
		private bool _workerSupportsCancellation = true;
		private bool _workerReportsProgress = false;
		private int _progress = 0;
		/// <summary>
		/// Set under the lock in RunWorkerAsync, and cleared by the monitor thread without the lock
		/// once the worker has ended.
		/// </summary>
		private bool _isWorking = false;
		private ThreadPriority _priority = ThreadPriority.Normal;

		private Thread MonitorThread = null;
		private Thread WorkerThread = null;
		#endregion

		#region properties

		public bool CancellationPending
		{
			// Turning WorkerSupportsCancellation off after CancelAsync hides a flag that is
			// already set, because both must be true.
			get{return WorkerSupportsCancellation && _cancellationPending;}
		}

		[DefaultValue(true)]
		public bool WorkerSupportsCancellation
		{
			get{return _workerSupportsCancellation;}
			set{_workerSupportsCancellation = value;}
		}

		[DefaultValue(false)]
		public bool WorkerReportsProgress
		{
			get{return _workerReportsProgress;}
			set{_workerReportsProgress = value;}
		}

		public int Progress
		{
			get{return _progress;}
			set
			{
				// ProgressChanged is raised only on a real change. On the first run _progress is
				// already 0, so the monitor's ReportProgress(0) raises nothing. On later runs it
				// raises 0 after the previous run's 100.
				if (_progress != value)
				{
					_progress = value;
					OnProgressChanged(new ProgressChangedEventArgs(_progress));
				}
			}
		}

		public bool IsWorking
		{
			get{return _isWorking;}
		}

		public ThreadPriority Priority
		{
			get{return _priority;}
			set
			{
				_priority = value;
				// The new priority also applies to a worker that is still running.
				if (WorkerThread != null && WorkerThread.IsAlive)
					WorkerThread.Priority = value;
			}
		}

		#endregion

		#region wrapped methods

		public void RunWorkerAsync()
		{
			// Unlocked fast check; it is repeated under the lock because another thread may start
			// a run between the two.
			if (IsWorking)
				return;

			lock(this)
			{
				if (IsWorking)
					return; //we may have lost a context change while waiting for sync

				_isWorking = true;
				_cancellationPending = false;

				// A monitor that is still alive has already cleared the flag and is ending, so it
				// is waited for before a new one starts.
				if (MonitorThread != null && MonitorThread.IsAlive)
					MonitorThread.Join();
				MonitorThread = new Thread(new ThreadStart(StartMonitor));
				MonitorThread.Start();
			}
		}

		private void StartMonitor()
		{
			if (WorkerThread == null || !WorkerThread.IsAlive)
			{
				WorkerThread = new Thread(new ThreadStart(StartWorker));
				// The priority is copied when the thread is created; later changes reach it
				// through the Priority setter.
				WorkerThread.Priority = Priority;
				ReportProgress(0);
				WorkerThread.Start();
				//Wait for the worker thread to complete
				while (WorkerThread.IsAlive) Thread.Sleep(100);
				ReportProgress(100);
				_isWorking = false;
			}
		}

		private void StartWorker()
		{
			// Handlers fill in Result and Cancel on these args; the values are copied into the
			// completion args afterwards.
			DoWorkEventArgs args = new DoWorkEventArgs();
			Exception error = null;
			try
			{
				OnDoWork(args);
			}
			catch (Exception e)
			{
				error = e;
			}
			finally
			{
                // Raised even if DoWork throws; the exception is handed on as its Error.
                RunWorkerCompletedEventArgs completed = new RunWorkerCompletedEventArgs(args);
                completed.Error = error;
                OnRunWorkerCompleted(completed);
			}
		}

		public void CancelAsync()
		{
			if (!WorkerSupportsCancellation)
				return;
			_cancellationPending = true;
		}

		public void ReportProgress(int i)
		{
			// This goes through the Progress setter, so nothing is raised when the value is
			// unchanged or WorkerReportsProgress is false; the value is not clamped.
			Progress = i;
		}

		#endregion

		#region Local Progress
		/// <summary>
		/// One level in a singly linked chain of nested progress levels. The top level's percentage
		/// adds each level's Current/Max, scaled by the step fractions of the levels above it.
		/// </summary>
		private class LocalProgress
		{
			private string _name;
			public string Name {get{return _name;}}

			private int _max = 100;
			public int Max 
			{
				get{return _max;}
				set
				{
					// A non-positive maximum is ignored; a new maximum resets the step to one
					// unit.
					if (value <= 0)
						return;
					if (_max != value)
					{
						_max = value;
						SetCurrentStepValue(1);
					}
				}
			}
			private int _current = 0;
			private int Current
			{
				get{return _current;}
				set
				{
					_current = value;
					// Moving this level drops every deeper level, so nested work restarts from
					// zero.
					ChildProgress = null;
				}
			}
			public int LocalValue { get { return _current; } }

			/// <summary>
			/// The share of this level's range that a full run of the child level covers.
			/// </summary>
			private double _stepValue = 0.01;
			private double StepValue { get { return _stepValue; } }

			private LocalProgress _parentProgress;
			public LocalProgress ParentProgress { get { return _parentProgress; } }
			public LocalProgress TopProgress 
			{ 
				get 
				{
					if (ParentProgress == null)
						return this;
					return ParentProgress.TopProgress;
				}
			}
			public LocalProgress ChildProgress;

			LocalProgress(LocalProgress parentProgress, string name)
			{
				if (name == null) throw new ArgumentNullException("name");
				_parentProgress = parentProgress;
				_name = name;
			}

			private LocalProgress GetChildProgress(string name)
			{
				// Called on the top level, so the search covers the whole chain; an unknown name
				// is appended as a new level at the tail.
				if (Name.Equals(name)) return this;
				LocalProgress child = ChildProgress;
				LocalProgress last = this;
				while (child != null)
				{
					if (child.Name.Equals(name))
						return child;
					last = child;
					child = child.ChildProgress;
				}
				last.ChildProgress = new LocalProgress(last, name);
				return last.ChildProgress;
			}

			public int SetLocalProgress(int i)
			{
				// The step is reset to one unit on every set, so a wider step applies only until
				// the next SetLocalProgress.
				SetCurrentStepValue(1);
				if (i > Max) i = Max;
				if (i < 0) i = 0;
				Current = i;
				return CalculateOverallProgress();
			}

			public int AdvanceLocalProgress()
			{
				return SetLocalProgress(LocalValue + 1);
			}

			public void SetCurrentStepValue(int step)
			{
				// Example: Max 10, Current 8, step 5 is cut to the 2 remaining units, giving 0.2.
				// When Current equals Max, the step is raised to 1.
				if (step > Max - Current)
					step = Max - Current;
				if (step < 1)
					step = 1;
				_stepValue = 1.0 * step / Max;
			}

			public static LocalProgress GetLocalProgress(ref LocalProgress progress)
			{
				// Frame 0 is this method and frame 1 is the BackgroundWorker wrapper, so frame 2
				// is the wrapper's caller; methods with the same name share one level.
				StackTrace trace = new StackTrace();
				StackFrame frame = trace.GetFrame(2);
				string name = frame.GetMethod().Name;
				if (progress == null) 
				{
					progress = new LocalProgress(null,name);
					return progress;
				}
				return progress.GetChildProgress(name);

			}

			public int CalculateOverallProgress()
			{
				return TopProgress.CalculateProgress();
			}

			private int CalculateProgress()
			{
				double childProgress = 1.0;
				double progress = 0.0;
				for (LocalProgress lp = this; lp != null; lp = lp.ChildProgress)
				{
					// Example: a top level at 3/10 with step 0.1 and a child at 2/4 give 0.3 + 0.1
					// * 0.5 = 0.35, which becomes 35. The walk stops at a level that is complete
					// or has no child.
					progress += childProgress * lp.Current/lp.Max;
					if (lp.Current >= lp.Max || lp.ChildProgress == null) break;
					childProgress *= lp.StepValue;
				}
				if (progress < 0.0) progress = 0.0;
				if (progress > 1.0) progress = 1.0;
				// Truncates, so 0.359 gives 35.
				return (int)(progress * 100);
			}

			public void SetLocalProgessStepEndValue(int end)
			{
				if (end <= Current)
				{
                    // With a zero step, deeper levels add nothing to the overall value.
                    _stepValue = 0.0;
					return;
				}
				// Example: Current 2, end 5, Max 10 gives a step of 3 units, which is 0.3.
				SetCurrentStepValue(end - Current);
			}
		}

		/// <summary>
		/// Top of the chain; it is null until the first local-progress call and after
		/// ClearLocalProgress.
		/// </summary>
		private LocalProgress _localProgress;

		public void SetLocalProgressMax(int max)
		{
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			lp.Max = max;
		}

		public void SetLocalProgress(int i)
		{
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			ReportProgress(lp.SetLocalProgress(i));
		}

		public void StepLocalProgress()
		{
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			ReportProgress(lp.AdvanceLocalProgress());
		}

		public void SetLocalProgressStepValue(int step)
		{
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			lp.SetCurrentStepValue(step);
		}

		public void SetLocalProgessStepEndValue(int end)
		{
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			lp.SetLocalProgessStepEndValue(end);
		}

		public void ClearLocalProgress()
		{
			// The next local-progress call builds a new top level named after its caller.
			_localProgress = null;
		}

		public int GetProgress()
		{
			// If the caller's name is not in the chain, this appends a new level before computing
			// the value.
			LocalProgress lp = LocalProgress.GetLocalProgress(ref _localProgress);
			return lp.CalculateOverallProgress();
		}

		#endregion

		#region Communications Method
		public void SendMessage(string message)
		{
			SendMessage(message,MessageImportance.Normal);
		}

		public void SendMessage(string message, MessageImportance importance)
		{
			SendMessage(message,importance,false,null);
		}

		public void SendMessage(string message, MessageImportance importance,bool endOfMessage,object argument)
		{
			SendMessage(new MessageEventArgs(message,importance,endOfMessage,argument));
		}

		public void SendMessage(MessageEventArgs args)
		{
			OnMessage(args);
		}

		public QuestionAnswer Ask(string question, QuestionAnswer possibleAnswers)
		{
			QuestionArgs args = new QuestionArgs(question, possibleAnswers);
			OnQuestion(args);
			// The answer is whatever a Question handler left on args. With no handler, args.Answer
			// comes back unchanged.
			return args.Answer;
		}
		#endregion

		#region Events
		/// <summary>
		/// A registered event handler for the background thread
		/// </summary>
		public event DoWorkEventHandler DoWork;

		/// <summary>
		/// An "overrideable" caller for DoWork
		/// </summary>
		/// <param name="e">An object containing information about the event</param>
		protected virtual void OnDoWork(DoWorkEventArgs e)
		{
			// Called directly on the worker thread, not through DelegateUtil, so handlers run
			// there even when their target is a Control.
			if (DoWork != null)
				DoWork(this,e);
		}

		/// <summary>
		/// A registered progress changed event
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// An "overrideable" caller for ProgressChanged
		/// </summary>
		/// <param name="e">An object containing information about the event</param>
		protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
		{
			if (WorkerReportsProgress && ProgressChanged != null)
				DelegateUtil.InvokeDelegate(ProgressChanged,new object[] {this,e});
		}

		public event RunWorkerCompletedEventHandler RunWorkerCompleted;

		protected virtual void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
		{
			// Runs on the worker thread; DelegateUtil sends handlers whose target is a Control
			// through that control's Invoke.
			if (RunWorkerCompleted != null)
				DelegateUtil.InvokeDelegate(RunWorkerCompleted,new object[] {this,e});
		}

		public event MessageEventHandler Message;
		protected virtual void OnMessage(MessageEventArgs e)
		{
			if (Message != null)
				DelegateUtil.InvokeDelegate(Message,new object[] {this,e});
		}

		public event QuestionHandler Question;
		protected virtual void OnQuestion(QuestionArgs e)
		{
			if (Question != null)
				DelegateUtil.InvokeDelegate(Question,new object[] {this,e});
		}
		#endregion
	}
}
