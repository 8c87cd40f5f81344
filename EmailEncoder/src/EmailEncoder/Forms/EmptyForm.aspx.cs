/*
 * Runs the dialog page that hosts a validator control and reports either success or the
 * validator's error. On a postback where ValidatorControl.Validate returns no error, the dialog is
 * replaced with the success content and processing stops. Otherwise the error is queued for the
 * info div, and the page builds a script. That script swaps the server buttons for client buttons
 * and makes Enter submit through smwee.submitEEMailForm with the validator's field ids.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EmailEncoder.Core;
using Se.AlteTec.Drawing;
using Se.AlteTec.Web;

namespace EmailEncoder.EmailEncoder.Forms
{
    public class EmptyForm : FormBase
    {
        protected Button CloseButton;
        protected Literal BackgroundLiteral;
        protected HtmlGenericControl infoDiv;
        protected Button OkButton;

        protected override void Page_LoadComplete(object sender, EventArgs e)
        {
            // With client script enabled, the server Close button is hidden; the script below adds
            // a Cancel button instead.
            if (Request["js"] != null && Request["js"].ToLower() == "true")
            {
                CloseButton.Visible = false;
            }
            else
            {
                CloseButton.Visible = true;
            }

            var validatorHelper = new ValidatorHelper
                {
                    Control = infoDiv,
                    ErrorTitle = Resources.EmailEncoder.Forms_ErrorTitle
                };
            if (IsPostBack)
            {
                var error = ValidatorControl.Validate();
                // An empty error string means the input passed. Returning here also skips the
                // script and the error rendering below.
                if (string.IsNullOrEmpty(error))
                {
                    BackgroundLiteral.Visible = false;
                    eeControlDiv.InnerHtml = EmailProtector.CreateSuccessDialogContentHtml(true);
                    BackButton.Visible = false;
                    OkButton.Visible = false;
                    return;
                }
                validatorHelper.AddError(error);
            }
            BackgroundLiteral.Text = Resources.EmailEncoder.Forms_Background_NonMailForm;
            if (EmailEncoderModuleConfiguration.Instance.RememberValidation)
            {
                BackgroundLiteral.Text += Resources.EmailEncoder.Forms_SessionInfo;
            }

            // Client call for the Continue button. The three middle arguments are always null, and
            // the last two name the validator's input and value fields, or are null without a
            // validator.
            var client = string.Format("javascript:smwee.submitEEMailForm('{0}', {1},{2},{3},{4},{5});",
                                       LinkQuery,
                                       "null",
                                       "null",
                                       "null",
                                       ValidatorControl == null ? "null" : "'" + ValidatorControl.InputFieldId + "'",
                                       ValidatorControl == null ? "null" : "'" + ValidatorControl.ValueFieldId + "'"
                );

            // Composite format template: {{ and }} become literal braces in the JavaScript, and
            // {0} to {7} are filled in below. The script hides OkButton and BackButton by client
            // id, adds Continue and Cancel buttons, and submits on the Enter key (key code 13).
            var script = @"<script type=""text/javascript"">
//<![CDATA[
				//eeInitScript - this comment is needed to find the script
                var buttonDiv = document.getElementById('eeButtonDiv');
                var oc = ""{0}"";
                buttonDiv.innerHTML = '<input type=""button"" value=""{1}"" class=""ee-button"" onclick=""'+oc+'"" />';
                buttonDiv.innerHTML += '<input type=""button"" value=""{2}"" onclick=""javascript:smwee.hideEEDialog();"" class=""ee-button"" />';
				var sendBtn = document.getElementById('{3}');
				if(sendBtn){{ sendBtn.style.display = 'none';}}
                var closeBtn = document.getElementById('{4}');
			    if(closeBtn){{ closeBtn.style.display = 'none'; }}
				if (document.layers) {{document.captureEvents(Event.KEYDOWN);}}
				document.onkeydown = function(evt) {{
    				var keyCode = evt ? (evt.which ? evt.which : evt.keyCode) : event.keyCode;
    				if (keyCode == 13)   {{
						smwee.submitEEMailForm('{5}',null,null,null,{6},{7});
					}}
				}};
//]]>
				</script>";

            var runtimescript = string.Format(script,
                                              client,
                                              Resources.EmailEncoder.Forms_Buttons_Continue,
                                              Resources.EmailEncoder.Forms_Buttons_Cancel,
                                              OkButton.ClientID,
                                              BackButton.ClientID,
                                              LinkQuery,
                                              ValidatorControl == null ? "null" : "'" + ValidatorControl.InputFieldId + "'",
                                              ValidatorControl == null ? "null" : "'" + ValidatorControl.ValueFieldId + "'"
                );
            eeScriptDiv.InnerHtml = runtimescript;
            // Render runs after the script is set and writes any error added above to the control
            // it was given.
            validatorHelper.Render();
        }
    }
}
