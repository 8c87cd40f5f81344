/*
 * This page is where a protected link leads. It reads the encrypted parameters "s" and "e",
 * decrypts them through a protector created fresh for the request, and loads that protector's form
 * control into formContent. The form then calls CreateSuccessDialogContentHtml to reveal the link,
 * or GoBack to return to the referring page. View state is written into the viewState literal by
 * the page itself, and Render strips the first hidden input from the rendered markup, which is why
 * loading handles a posted value that starts with a comma.
 */
namespace EmailEncoder.EmailEncoder {
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using Core;
    using Core.EmailProtector;

    /// <summary>
    ///     Page that decrypts a protected link and shows the protector's form.
    /// </summary>
    public class EmailProtector : Page {
        private const string UrlKey = "eeUrlKey";
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(EmailProtector));
        private IEmailProtector _protector;
        protected System.Web.UI.WebControls.Literal doctypeLiteral;
        protected StrictForm form1;
        protected System.Web.UI.WebControls.Literal viewState;
        protected System.Web.UI.HtmlControls.HtmlGenericControl formContent;
        protected System.Web.UI.WebControls.Literal HeadlineLiteral;

        /// <summary>
        ///     The URL the EmailProtector was called from.
        /// </summary>
        protected internal string GoBackUrl {
            // Kept in view state so the referrer captured on the first request survives postbacks,
            // whose own referrer is this page.
            get { return ViewState[UrlKey] != null ? ViewState[UrlKey].ToString() : null; }
            private set { ViewState[UrlKey] = value; }
        }

        /// <summary>
        ///     Returns the decrypted data.
        /// </summary>
        public LinkHelper DecryptedLink { get; private set; }

        /// <summary>
        ///     Returns the Protector, the EmailProtector should use.
        /// </summary>
        internal IEmailProtector Protector {
            get { return _protector; }
        }

        protected System.Web.UI.WebControls.Button eeCloseButton;

        /// <summary>
        ///     Default constructor
        /// </summary>
        protected EmailProtector() {
            // Logs any unhandled page error with the last server exception; it does not clear or
            // handle the error.
            this.Error += delegate {
                              Log.Error("Error on page", Server.GetLastError());
                          };
        }

        /// <summary>
        ///     Called when the page is loaded.
        /// </summary>
        /// <param name="sender">The caller.</param>
        protected void Page_Load(object sender, EventArgs e) {
            if (!IsPostBack) {
                // Only the first request captures the referrer. A missing referrer leaves
                // GoBackUrl null, and GoBack then does nothing.
                GoBackUrl = null;

                if (Request.UrlReferrer != null) {
                    GoBackUrl = Request.UrlReferrer.ToString();
                }
            }


            // set culture if possible
            if (Request["l"] != null) {
                try {
                    // An invalid culture name is logged and ignored. Only the UI culture changes,
                    // which affects resource text such as the headline set just after this.
                    var culture = new CultureInfo(Request["l"]);
                    Thread.CurrentThread.CurrentUICulture = culture;
                } catch (Exception ex) {
                    Log.Error("Could not parse culture " + Request["l"], ex);
                }
            }

            HeadlineLiteral.Text = Resources.EmailEncoder.Forms_Headline;

            // - disable output filter
            // - initialize protector
            // - decrypt data
            // - show the form (if any)

            EmailEncoderModule.DisableForCurrentRequest();

            // new protector
            _protector = EmailEncoderModule.Config.CreateProtector();

            // unencrypt
            DecryptedLink = new LinkHelper(Protector.Decrypt(Request["s"], Request["e"]));
            // store it
            _protector.CurrentLink = DecryptedLink;

            if (doctypeLiteral != null) {
                doctypeLiteral.Text = Protector.DocType;
            }

            // The form control is added on every request, postbacks included, because dynamically
            // loaded controls must be re-added for their state and events to be restored.
            if (!String.IsNullOrEmpty(Protector.FormControlPath)) {
                var c = LoadControl(Protector.FormControlPath);
                c.EnableViewState = true;
                formContent.Controls.Add(c);
            }

            // The title is only replaced with the localized text when the button already has a
            // Title attribute.
            if (eeCloseButton != null && eeCloseButton.Attributes["Title"] != null) {
                eeCloseButton.Attributes["Title"] = Resources.EmailEncoder.Forms_CloseDialogTitle;
            }
        }

        /// <summary>
        ///     Creates the html to replace the document of the popup.
        /// </summary>
        public string CreateSuccessDialogContentHtml(bool javascriptEnabled) {
            try {
                // Marks the session as validated once when RememberValidation is on. A session
                // failure is logged and does not stop the link from being shown.
                if (EmailEncoderModuleConfiguration.Instance.RememberValidation &&
                    Session["EmailEncoderValidated"] == null) {
                    Session["EmailEncoderValidated"] = true;
                }
            } catch (Exception ex) {
                Log.Warn("Could not save session", ex);
            }

            // The href uses the link's string form, and the visible text is HTML-encoded so that
            // markup in DisplayValue is shown as text.
            var content = String.Format("<a href=\"{0}\">{1}</a>", DecryptedLink,
                                        Server.HtmlEncode(DecryptedLink.DisplayValue));

            // Link types other than normal return only the anchor.
            if (DecryptedLink.LinkType == LinkType.Normal) {
                // redirect the parent
                if (!javascriptEnabled) {
                    // Without script the browser is redirected directly. Response.Redirect ends
                    // the response, so the null is only returned if execution continues past it.
                    Response.Redirect(DecryptedLink.ToString());
                    return null;
                }

                // With script enabled, the anchor is followed by a script that navigates to the
                // link, with its quotes escaped for the JavaScript string literal.
                content += String.Format(
                    @"<script type=""text/javascript"">
//<![CDATA[
	//eeInitScript - this comment is needed to find the script
	document.location='{0}';
//]]>
</script>",
                    Se.AlteTec.Web.JScriptUtil.EscapeQuotes(DecryptedLink.Link));
            }

            return content;
        }

        /// <summary>
        ///     When called, goes back to the referring page.
        /// </summary>
        /// <seealso cref="GoBackUrl" />
        public void GoBack(object sender, EventArgs e) {
            if (GoBackUrl != null)
                Response.Redirect(GoBackUrl);
        }
        #region ViewState Preservation

        /// <summary>
        ///     Write viewstate into the page instead of storing it to session
        /// </summary>
        protected override void SavePageStateToPersistenceMedium(object viewStateText) {
            // Serializes the state with a MAC keyed by ViewStateUserKey and emits the hidden
            // __VIEWSTATE field through the viewState literal.
            var formatter = CreateStateFormatter();
            var stringWriter = new StringWriter();
            formatter.Serialize(stringWriter, viewStateText);
            viewState.Text =
                String.Format("<div><input type=\"hidden\" name=\"__VIEWSTATE\" value=\"{0}\"/></div>", stringWriter);
        }

        /// <summary>
        ///     Get viewstate instead of getting it from session
        /// </summary>
        protected override object LoadPageStateFromPersistenceMedium() {
            var formatter = CreateStateFormatter();
            var viewState = HttpContext.Current.Request.Form["__VIEWSTATE"];
            // Two posted fields named __VIEWSTATE arrive joined by a comma, so when the first
            // field is empty the value starts with one; removing the commas leaves the serialized
            // state.
            if (viewState != null && viewState.StartsWith(","))
                viewState = viewState.Replace(",", "");
            // A missing or empty value yields no state, as on a first request.
            return !String.IsNullOrEmpty(viewState) ? formatter.Deserialize(viewState) : null;
        }

        /// <summary>
        /// Saving and loading share these settings, so the MAC checked on load matches the one that
        /// was written.
        /// </summary>
        private LosFormatter CreateStateFormatter() {
            return new LosFormatter(true, ViewStateUserKey);
        }
        #endregion

        #region hide real viewstate input

        protected override void Render(HtmlTextWriter writer) {
            var mem = new MemoryStream();
            var tw = new StreamWriter(mem);
            var hw = new HtmlTextWriter(tw);
            // The page is rendered into memory first so its markup can be edited before it reaches
            // the real writer. The flush is needed before reading, and the stream is rewound to
            // position 0.
            base.Render(hw);
            hw.Flush();
            hw.Dispose();
            var reader = new StreamReader(mem);
            reader.BaseStream.Position = 0;

            var html = reader.ReadToEnd();
            reader.Dispose();
            mem.Dispose();

            var startStr = "<input type=\"hidden\"";
            // Finds the first hidden input tag and cuts it through its closing ">". Replace then
            // removes every identical copy of that tag from the output.
            var start = html.IndexOf(startStr, 0, StringComparison.Ordinal);
            var stop = html.IndexOf(">", start + startStr.Length, StringComparison.Ordinal);

            var inputField = html.Substring(start, stop - start + 1);
            html = html.Replace(inputField, "");

            writer.Write(html);
        }

        #endregion

        private void LogPageError(object sender, EventArgs e) {
            Log.Error("Error on page", Server.GetLastError());
        }
    }
}
