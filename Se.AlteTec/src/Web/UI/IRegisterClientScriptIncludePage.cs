/*
 * Page contract to register client script include and end blocks by key, to ask whether a key is
 * registered, or to register by type or reference.
 */
using System;
using Se.AlteTec.Web.JScript;

namespace Se.AlteTec.Web.UI
{
	public interface IRegisterClientScriptIncludePage
	{
		bool IsClientScriptIncludeBlockRegisterred(string key);
		void RegisterClientScriptIncludeBlock(string key, string script);
		void RegisterClientScriptIncludeBlock(Type type);
		bool IsClientScriptEndBlockRegisterred(string key);
		void RegisterClientScriptEndBlock(string key, string script);
		void RegisterClientScript(IScriptReference reference);
	}
}
