namespace Se.AlteTec.Xml
{
	/// <summary>
	/// Support Enum to determine how nodes are inserted in the XML Document
	/// </summary>
	public enum ElementInsertPosition {
		/// <summary>
		/// Zero is the default for an unset field.
		/// </summary>
		NotParsed = 0,
		First,
		Last,
		/// <summary>
		/// An alias of Last, so both names give the same value.
		/// </summary>
		Default = Last
	}
}
