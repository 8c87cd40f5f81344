/*
 * Pulls name=value attributes out of the inside of an HTML tag using three regular expressions:
 * one for double-quoted values, one for single-quoted values and one for unquoted values.
 */
using System;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Summary description for HtmlUtil.
	/// </summary>
	public class HtmlUtil
	{
		#region Constructors

		private HtmlUtil()
		{
		}
		#endregion

		/// <summary>
		/// This method takes the tag contents (without the tags) and returns the parameters of the tag
		/// </summary>
		/// <param name="tagData"></param>
		/// <returns></returns>
		public static HashtableString GetParameters(String tagData)
		{
			HashtableString parameters = new HashtableString();
			string[] patterns = new String[] {
				@"(\S+)\s*=\s*\""([^\""]*)\""",
				@"(\S+)\s*=\s*\'([^\']*)\'",
				@"(\S+)\s*=\s*([^\s""']+)"
			};
			foreach(String pattern in patterns)
			{
				for (Match m = Regex.Match(tagData, pattern, RegexOptions.Multiline); m.Success; m = m.NextMatch())
				{
					string key = m.Groups[1].Value;
					string val = m.Groups[2].Value;
					// The patterns run in order, so a name matched by more than one pattern keeps
					// the value from the last pattern that matched it.
					parameters[key] = val; 
				}
			}
			return parameters;
		}
	}
}
