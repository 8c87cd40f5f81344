/*
 * Declares a delegate type that turns one string into another string.
 */
namespace Se.AlteTec
{
	public delegate string CoderDelegate(string value);
}
