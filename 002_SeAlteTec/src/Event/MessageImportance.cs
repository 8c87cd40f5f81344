namespace Se.AlteTec.Event
{
	/// <summary>
	/// Negative values are below Normal and positive above it, so values can be compared by number.
	/// </summary>
	public enum MessageImportance
	{
		Normal = 0,
		Warning = 1,
		Information = -1,
		Critical = 2,
		Supplemental = -2
	}
}
