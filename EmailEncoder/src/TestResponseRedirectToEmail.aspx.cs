/*
 * Redirects the browser to a mailto link built from the redirectTo request value, when that value
 * is present.
 */
using System;

namespace EmailEncoder
{
    public class TestResponseRedirectToEmail : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if(Request["redirectTo"] != null)
               Response.Redirect("mailto:"+Request["redirectTo"]);
        }
    }
}
