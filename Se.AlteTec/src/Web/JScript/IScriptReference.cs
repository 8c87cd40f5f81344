/*
 * Contract for objects that register their client script references with a page.
 */
using Se.AlteTec.Web.UI;

namespace Se.AlteTec.Web.JScript
{
	public interface IScriptReference
	{
		void RegisterReferences(IRegisterClientScriptIncludePage page);
	}
}
