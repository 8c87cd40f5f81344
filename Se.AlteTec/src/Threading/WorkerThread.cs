namespace Se.AlteTec.Threading {
	/// <summary>
	/// the delegate signature for DoWork operation
	/// </summary>
	public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

	/// <summary>
	/// the delegate signature for ProgressChanged event
	/// </summary>
	public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

	/// <summary>
	/// the delegate signature for RunWorkerCompleted operation
	/// </summary>
	public delegate void RunWorkerCompletedEventHandler(object sender, 
		RunWorkerCompletedEventArgs e);

}
