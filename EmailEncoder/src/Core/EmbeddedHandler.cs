using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Web;
using Se.AlteTec.Drawing;
using Se.AlteTec.Web;

namespace EmailEncoder.Core
{
    /// <summary>
    /// The handler behind EmbedPath. It draws the images that ImageUrlBuilder describes, leads an
    /// encoded link to the protector page, or writes the forward page for a link that the default
    /// protector encoded. Anything else goes to Se.AlteTec.Web.EmbeddedHandler.
    /// </summary>
    public class EmbeddedHandler : IHttpHandler
    {
        public const string ProtectorPage = "EmailEncoder/EmailProtector.aspx";

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            if (request.QueryString[ImageUrlBuilder.ParameterImageText] != null)
            {
                WriteImage(context, ImageUrlBuilder.Parse(request.Url.Query.Substring(1)));
            }
            else if (request.QueryString["m"] != null)
            {
                var protector = EmailEncoderModule.Config.CreateProtector();
                protector.Encoding = Encoding.GetEncoding(request.QueryString["contentEncoding"] ?? "utf-8");
                WriteEncodedLinkToResponse(context, new LinkHelper(protector.Decrypt(null, request.QueryString["m"])));
            }
            else if (request.QueryString["s"] != null && request.QueryString["e"] != null)
            {
                context.Response.Redirect(JScriptUtil.ApplicationBasePath + ProtectorPage + request.Url.Query, false);
            }
            else
            {
                new Se.AlteTec.Web.EmbeddedHandler().ProcessRequest(context);
            }
        }

        /// <summary>
        /// Draws the text, with the padding around it and at least the minimum size, as a PNG.
        /// Unset colours and font are blue underlined text on white, as links look.
        /// </summary>
        private static void WriteImage(HttpContext context, ImageUrlBuilder builder)
        {
            var color = builder.Color == Color.Empty ? Color.Blue : builder.Color;
            var background = builder.BackgroundColor == Color.Empty ? Color.White : builder.BackgroundColor;
            var font = builder.Font ?? new Font("Times new roman", 11f, FontStyle.Underline);
            using (var text = GifUtil.GetTextImage(builder.Text, font, color, background, Color.Empty))
            using (var image = new Bitmap(Math.Max(text.Width + builder.Padding.Horizontal, builder.MinSize.Width),
                                          Math.Max(text.Height + builder.Padding.Vertical, builder.MinSize.Height)))
            using (var g = Graphics.FromImage(image))
            using (var png = new MemoryStream())
            {
                g.Clear(background);
                g.DrawImage(text, (image.Width - text.Width + builder.Padding.Left - builder.Padding.Right) / 2,
                            (image.Height - text.Height + builder.Padding.Top - builder.Padding.Bottom) / 2, text.Width, text.Height);
                image.Save(png, ImageFormat.Png);
                context.Response.ContentType = "image/png";
                context.Response.BinaryWrite(png.ToArray());
            }
        }

        /// <summary>
        /// A page that forwards the browser to the link, and shows it in case the browser does not
        /// follow: as text when e-mails are not encoded, else as an image.
        /// </summary>
        public static void WriteEncodedLinkToResponse(HttpContext context, LinkHelper link)
        {
            var href = HttpUtility.HtmlAttributeEncode(link.Link);
            var html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0}</title><meta http-equiv=\"refresh\" content=\"0;url={1}\" /></head><body><p>",
                              Resources.EmailEncoder.EmbeddedHandler_WriteEncodedLinkToResponse_Title, href);
            if (EmailEncoderModule.Config.EmailEncoderMode == EmailEncodeModes.None)
            {
                html.AppendFormat("{0}<a href=\"{1}\">{2}</a>", Resources.EmailEncoder.EmbeddedHandler_WriteEncodedLinkToResponse_EncodingModeNone_Message,
                                  href, HttpUtility.HtmlEncode(link.DisplayValue));
            }
            else
            {
                html.AppendFormat("{0}{1}<a href=\"{2}\"><img src=\"{3}\" alt=\"{4}\" /></a>", Resources.EmailEncoder.EmbeddedHandler_WriteEncodedLinkToResponse_Message,
                                  Resources.EmailEncoder.EmbeddedHandler_WriteEncodedLinkToResponse_EncodingModeOther_Message, href,
                                  new ImageUrlBuilder(link.DisplayValue).ToString(), Resources.EmailEncoder.EmbeddedHandler_WriteEncodedLinkToResponse_EncodingModeOther_ImageAltText);
            }
            html.Append("</p></body></html>");
            context.Response.ContentType = "text/html";
            context.Response.Write(html.ToString());
        }
    }
}
