namespace Se.AlteTec.Event
{
	/// <summary>
	/// event handler for QuestionArgs
	/// </summary>
	public delegate void QuestionHandler(object sender, QuestionArgs e);
}
