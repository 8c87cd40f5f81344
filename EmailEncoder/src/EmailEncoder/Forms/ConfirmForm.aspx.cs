/*
 * Shows a yes/no confirmation dialog with two image buttons drawn by ImageUrlBuilder, placed in
 * random order. Each button carries its label, encrypted with the request's salt, as its command
 * argument. A choice comes back in one of two ways. With js=true the client script sends it as the
 * eeKey request value, handled in Page_Load; otherwise it arrives as a server command handled by
 * the ValidatePostBack event method. Both paths decrypt the argument and treat a value starting
 * with the Yes text as confirmation, which replaces the dialog with the success content.
 */
using System;
using EmailEncoder.Core;
using Se.AlteTec;
using Se.AlteTec.Drawing;

namespace EmailEncoder.EmailEncoder.Forms
{
    public class ConfirmForm : FormBase
    {
        /// <summary>
        /// Request key under which the client script sends the chosen button's encrypted argument.
        /// </summary>
        private const string ParameterEeKey = "eeKey";
        protected System.Web.UI.WebControls.Button CloseButton;
        protected System.Web.UI.WebControls.Literal BackgroundLiteral;
        protected System.Web.UI.WebControls.Literal InstructionLiteral;
        protected StrictImageButton FirstChoiceButton;
        protected StrictImageButton SecondChoiceButton;

        protected override void Page_Load(object sender, EventArgs e)
        {
            BackgroundLiteral.Text = Resources.EmailEncoder.Forms_Background_NonMailForm;
            if (EmailEncoderModuleConfiguration.Instance.RememberValidation)
            {
                BackgroundLiteral.Text += Resources.EmailEncoder.Forms_SessionInfo;
            }
            InstructionLiteral.Text = Resources.EmailEncoder.Forms_ConfirmForm_Instruction1;
            if (!IsPostBack)
            {
                GenerateButtons();
            }
            else
            {
                // Only the script path posts eeKey. On a wrong choice, the appended script hides
                // the dialog instead of drawing new buttons.
                if(Request[ParameterEeKey] != null)
                    if (!ValidatePostBack(Request[ParameterEeKey], true))
                    {
                        var script = @"<script type=""text/javascript"">
//<![CDATA[
			//eeInitScript - this comment is needed to find the script
			javascript:smwee.hideEEDialog();
//]]>
			</script>";
                        InstructionLiteral.Text += script;
                    }
            }
        }

        private void GenerateButtons()
        {
            // An even millisecond puts Yes first and an odd one puts No first; for example, at 437
            // ms the first button reads No.
            var yesFirst = (DateTime.Now.Millisecond%2 == 0);
            var firstText = yesFirst ? Resources.EmailEncoder.Forms_ConfirmForm_Yes : Resources.EmailEncoder.Forms_ConfirmForm_No;
            var secondText = yesFirst ? Resources.EmailEncoder.Forms_ConfirmForm_No : Resources.EmailEncoder.Forms_ConfirmForm_Yes;

            CloseButton.Visible = false; // This was just a cancel button :)
            // CreateImage passes the page's protector to ImageUrlBuilder.ToString, which may
            // switch its Encoding to the builder's UTF-8. The command arguments below are
            // encrypted in whatever encoding that leaves.
            FirstChoiceButton.ImageUrl = CreateImage(firstText);
            SecondChoiceButton.ImageUrl = CreateImage(secondText);

            var salt = Request["s"];
            var protector = EmailProtector.Protector;
            FirstChoiceButton.CommandArgument = protector.Encrypt(salt, firstText);
            SecondChoiceButton.CommandArgument = protector.Encrypt(salt, secondText);
            // In script mode, each button submits the link query plus its own encrypted argument
            // as eeKey instead of posting back.
            if (Request["js"] != null && Request["js"].ToLower() == "true")
            {
                var queryJShow = new ParameterString(LinkQuery);
                queryJShow.Add(ParameterEeKey, FirstChoiceButton.CommandArgument);
                var queryJHide = new ParameterString(LinkQuery);
                queryJHide.Add(ParameterEeKey, SecondChoiceButton.CommandArgument);
                FirstChoiceButton.OnClientClick = "javascript:smwee.submitEEMailForm('" + queryJShow +"',null,null,null,null,null);";
                SecondChoiceButton.OnClientClick = "javascript:smwee.submitEEMailForm('" + queryJHide + "',null,null,null,null,null);";
            }
            else
            {
                FirstChoiceButton.OnClientClick = null;
                SecondChoiceButton.OnClientClick = null;
            }
            
            
        }

        private string CreateImage(string text)
        {
            var builder =
                new ImageUrlBuilder
                    {
                        Color = System.Drawing.Color.White,
                        BackgroundColor = EmailEncoderModuleConfiguration.Instance.ProtectorButtonBackgroundColor,
                        Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
                        Text = text,
                        Padding = new System.Windows.Forms.Padding(10, 5, 10, 3),
                        MinSize = new System.Drawing.Size(60, 25)
                    };
            return builder.ToString(EmailProtector.Protector);
        }

// ReSharper disable InconsistentNaming
        protected void ValidatePostBack(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // An argument equal to the Close label is handled before any decryption and leads back
            // when a return URL exists.
            if(e.CommandArgument.ToString() == Resources.EmailEncoder.Forms_Buttons_Close && EmailProtector.GoBackUrl != null)
            {
                Response.Redirect(EmailProtector.GoBackUrl);
                return;
            }
            // A wrong choice leads back if there is a return URL; otherwise new buttons are drawn
            // in a new random order.
            if (!ValidatePostBack(e.CommandArgument.ToString(), false))
                if (EmailProtector.GoBackUrl != null)
                {
                    Response.Redirect(EmailProtector.GoBackUrl);
                }
                else
                {
                    GenerateButtons();
                }
        }

        private bool ValidatePostBack(string key, bool javascriptEnabled)
        {
            var salt = Request["s"];
            // Decrypting with the same salt as GenerateButtons gives back the button label, and
            // StartsWith on the Yes text accepts it.
            var value = EmailProtector.Protector.Decrypt(salt, key);

            if (value.StartsWith(Resources.EmailEncoder.Forms_ConfirmForm_Yes))
            {
                BackgroundLiteral.Visible = false;
                InstructionLiteral.Text = EmailProtector.CreateSuccessDialogContentHtml(javascriptEnabled);
                
                if (Request["js"] != null && Request["js"].ToLower() == "true")
                {
                    CloseButton.OnClientClick = "javascript:smwee.hideEEDialog();";
                }
                CloseButton.Visible = true;
                FirstChoiceButton.Visible = false;
                SecondChoiceButton.Visible = false;
                return true;
            }
            return false;
        }
// ReSharper restore InconsistentNaming
    }
}
