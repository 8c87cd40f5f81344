/*
 * Bit flags meant to be combined: ReturnText is zero, and DefaultTokens sets all four other bits,
 * giving 15.
 */
using System;

namespace Se.AlteTec.Text
{
	[Flags]
	public enum TokenizerEnumerationModes
	{
		ReturnText = 0,
		ReturnTokens = 1,
		IncludeTokens = 2,
		IncludeDelimiters = 4,
		IncludeGroups = 8,
		DefaultText = IncludeTokens,
		DefaultTokens = ReturnTokens | IncludeTokens | IncludeDelimiters | IncludeGroups
	}
}
