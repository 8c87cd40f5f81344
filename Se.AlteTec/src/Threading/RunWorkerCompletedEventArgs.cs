namespace Se.AlteTec.Threading
{
	/// <summary>
	/// Summary description for RunWorkerCompletedEventArgs.
	/// </summary>
	public class RunWorkerCompletedEventArgs : DoWorkEventArgs
	{
		/// <summary>
		/// Copies Cancel and Result as the DoWork handler left them.
		/// </summary>
		public RunWorkerCompletedEventArgs(DoWorkEventArgs args)
		{
			Cancel = args.Cancel;
			Result = args.Result;
		}

		/// <summary>
		/// The exception that ended DoWork, or null when it returned.
		/// </summary>
		public System.Exception Error;
	}
}
