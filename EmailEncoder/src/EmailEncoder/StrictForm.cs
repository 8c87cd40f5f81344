using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace EmailEncoder.EmailEncoder
{
    /// <summary>
    /// Form that leaves out the name attribute, which strict XHTML does not allow on a form.
    /// </summary>
    public class StrictForm : HtmlForm
    {
        protected override void RenderAttributes(HtmlTextWriter output)
        {
            var attributes = new StringWriter();
            base.RenderAttributes(new HtmlTextWriter(attributes));
            output.Write(Regex.Replace(attributes.ToString(), @"\s+name=""[^""]*""", ""));
        }
    }
}
