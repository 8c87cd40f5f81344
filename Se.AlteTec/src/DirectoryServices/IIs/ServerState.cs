namespace Se.AlteTec.DirectoryServices.IIs
{
	/// <summary>
	/// Possible states of server
	/// </summary>
	public enum ServerStates
	{
		/// <summary>
		/// Numbers are fixed explicitly, so keep them when they are stored or compared.
		/// </summary>
		Started = 2,
		Stopped = 4,
		Paused = 6,
	}

	/// <summary>
	/// Possible modes of a web app
	/// </summary>
	public enum ApplicationRunningMode {
		/// <summary>
		/// Fixed numbers; do not renumber.
		/// </summary>
		InProcess = 0,
		OutOfProcess = 1,
		Pooled = 2,
	}
}
