using System;

namespace EmailEncoder.Core.EmailProtector
{
    /// <summary>
    /// A stylesheet link, optionally wrapped in an IE conditional comment.
    /// </summary>
    public class StyleInclude
    {
        public string Href { get; set; }
        public string Media { get; set; }
        public string Condition { get; set; } // Used for lt IE6 etc.

        public StyleInclude(string href)
        {
            Href = href;
            // Default media, used until the caller sets Media.
            Media = "screen,projection"; // default
        }

        public override string ToString()
        {
            var include = string.Format(@"<link rel=""Stylesheet"" href=""{0}"" media=""{1}"" type=""text/css""/>",
                                Href, Media);
            // A condition wraps the link in a conditional comment, such as "if lt IE 7".
            if (!string.IsNullOrEmpty(Condition))
                include =
                    string.Format(@"<!--[{0}]>{1}{2}{1}<![endif]-->", Condition, Environment.NewLine, include);
            // Href and Media are written unescaped, so they must already be HTML safe.
            return include; // supposed to be fixed code, use Se.AlteTec.Web.CrossBrowserScripting.EscapeHtml if you want to insert vars into the code.
        }
    }
}
