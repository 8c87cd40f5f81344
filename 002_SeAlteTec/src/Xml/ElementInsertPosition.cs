namespace Se.AlteTec.Xml
{
	/// <summary>
	/// NotParsed is zero, so an unset field reads as not parsed rather than as Default.
	/// </summary>
	public enum ElementInsertPosition
	{
		NotParsed = 0,
		First = 1,
		Last = 2,
		Default = Last
	}
}
