/*
 * Holds one position, BeforeBodyEnd, which is zero and therefore the default.
 */
namespace Se.AlteTec.Web
{
	public enum HtmlDocumentPosition
	{
		BeforeBodyEnd = 0
	}
}
