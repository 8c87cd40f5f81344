/*
 * Two embedded kinds: JavaScript is zero, so it is the default, and Object is one.
 */
namespace Se.AlteTec.Web.UI
{
	public enum EmbeddedTypes
	{
		JavaScript = 0,
		Object = 1
	}
}
