namespace Se.AlteTec.Event
{
	/// <summary>
	/// Handler for events carrying a MessageEventArgs.
	/// </summary>
	public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
