using System;
using System.Web;
using System.Web.UI;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Helpers for writing JScript into pages.
	/// </summary>
	public class JScriptUtil
	{
		private JScriptUtil()
		{
		}

		/// <summary>
		/// The application's virtual path ending in "/"; "/" outside a web application.
		/// </summary>
		public static string ApplicationBasePath
		{
			get { return UriUtil.EnsureSlashAtEnd(HttpRuntime.AppDomainAppVirtualPath ?? "/"); }
		}

		/// <summary>
		/// Escapes backslashes and quotes, so the text can stand inside a quoted JScript string.
		/// </summary>
		public static string EscapeQuotes(string text)
		{
			if (text == null)
				return null;
			return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
		}

		/// <summary>
		/// The text as a double-quoted JScript string, or null.
		/// </summary>
		public static string GetStringParameterAsJScript(string text)
		{
			if (text == null)
				return "null";
			return "\"" + EscapeQuotes(text).Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
		}

		/// <summary>
		/// The first control of the given type below parent, depth first, or null.
		/// </summary>
		public static Control GetControl(Control parent, Type type)
		{
			foreach (Control control in parent.Controls)
			{
				if (type.IsInstanceOfType(control))
					return control;
				Control found = GetControl(control, type);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// A script element that loads the script embedded for the type ("Namespace.Type.js") through
		/// the EmbeddedHandler at scriptPageUrl.
		/// </summary>
		public static string GetClientScriptIncludeBlock(Type type, string scriptPageUrl)
		{
			return "<script type=\"text/javascript\" src=\"" + scriptPageUrl
				+ "?" + EmbeddedHandler.PARAMETER_ASSEMBLYNAME + "=" + HttpUtility.UrlEncode(type.Assembly.FullName)
				+ "&" + EmbeddedHandler.PARAMETER_TYPENAME + "=" + HttpUtility.UrlEncode(type.FullName + ".js") + "\"></script>";
		}
	}
}
