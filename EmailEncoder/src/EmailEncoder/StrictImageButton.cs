/*
 * Renders an image button as a single self-closing input tag carrying only name, id, type, src,
 * class, alt and an optional onclick, in place of the default ImageButton markup.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EmailEncoder.EmailEncoder
{
    public class StrictImageButton : ImageButton
    {
        protected override void Render(HtmlTextWriter output)
        {
            output.WriteBeginTag("input");
            output.WriteAttribute("name", this.UniqueID);
            output.WriteAttribute("id", this.ClientID);
            output.WriteAttribute("type", "image");
            
            // A path from the application root ("~/...") is written as the browser can reach it.
            output.WriteAttribute("src", this.ImageUrl.StartsWith("~") ? ResolveClientUrl(this.ImageUrl) : this.ImageUrl);

            output.WriteAttribute("class", this.CssClass);
            output.WriteAttribute("alt", this.AlternateText);
            // The onclick attribute is written only when it is set, so an empty value leaves it
            // out.
            if(!string.IsNullOrEmpty(OnClientClick))
            {
                output.WriteAttribute("onclick", OnClientClick);
            }
            output.Write(" />");
        }
    }
}
