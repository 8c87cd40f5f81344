/*
 * Mail form shown inside the encoder dialog. On LoadComplete it sets localized texts and fills a
 * default subject on first load. On postback it validates the message, the sender address and the
 * validator sub-control, and a valid postback sends mail to the decrypted link address and hides
 * the inputs. It then writes an init script into eeScriptDiv that swaps the server buttons for
 * scripted ones and renders the collected messages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EmailEncoder.Core;
using EmailEncoder.EmailEncoder.Controls;
using System.Net.Mail;

namespace EmailEncoder.EmailEncoder.Forms {
	public class MailForm : FormBase {

		#region HtmlControls
		protected Literal BackgroundLiteral;
		protected Literal InstructionsLiteral;
		protected HtmlGenericControl mailFormInfoDiv;
		protected HtmlGenericControl mailFormDiv;
		protected TextBox SubjectTextBox;
		protected HtmlTextArea MessageTextBox;
		protected TextBox SenderEmailTextBox;
		protected Button SendButton;
		#endregion

		protected override void Page_LoadComplete(object sender, EventArgs e) {
			//Set texts from resource
			BackgroundLiteral.Text = Resources.EmailEncoder.Forms_Background_MailForm;
            InstructionsLiteral.Text = EmailEncoderModule.Config.EmailProtectorType == typeof(global::EmailEncoder.Core.EmailProtector.MailFormProtector) ? Resources.EmailEncoder.Forms_MailForm_Instructions : Resources.EmailEncoder.Forms_MailForm_Instructions2;
			InstructionsLiteral.Text = Resources.EmailEncoder.Forms_MailForm_Instructions;
			// Errors and the result message gathered below are rendered into mailFormInfoDiv by
			// the Render call at the end.
			var validatorHelper = new ValidatorHelper {Control = mailFormInfoDiv, ErrorTitle = Resources.EmailEncoder.Forms_ErrorTitle};//add mailform info header

			if (!IsPostBack) { //Load default subject
				if (SubjectTextBox != null) {
					// A null notice, as with a full license, leaves the subject empty.
					SubjectTextBox.Text = EmailEncoderModule.CalculateSubjectBasedOnLicense() ?? "";
				}
			} else {//Validate user input
				// The boolean is the pass condition, so an empty message or sender field records
				// the given error against that control.
				validatorHelper.SetErrorStatus(MessageTextBox,(!string.IsNullOrEmpty(MessageTextBox.Value)),Resources.EmailEncoder.Forms_MailForm_RequiredMessageValidation);
				validatorHelper.SetErrorStatus(SenderEmailTextBox,(!string.IsNullOrEmpty(SenderEmailTextBox.Text)),Resources.EmailEncoder.Forms_MailForm_RequiredSenderValidation);
				if (!string.IsNullOrEmpty(SenderEmailTextBox.Text)) {
					try {
						// The MailAddress constructor serves only as a format check, and any
						// exception marks the sender address invalid.
						new MailAddress(SenderEmailTextBox.Text);
					} catch(Exception) {
						validatorHelper.AddError(Resources.EmailEncoder.Forms_MailForm_EmailValidation,SenderEmailTextBox);
					}
				}

				// The validator sub-control reports an error text, and null or empty means it
				// passed.
				var validateError = ValidatorControl.Validate();
				if (!string.IsNullOrEmpty(validateError)) {
					validatorHelper.AddError(validateError);
				}
			}

			string script = @"<script type=""text/javascript"">
//<![CDATA[
//eeInitScript - this comment is needed to find the script
                ";
			// Only a valid postback sends, and the send result decides between the sent message
			// and a failure error.
			if (IsPostBack && validatorHelper.IsValid) {
				var sendResult = CreateAndSendMail(EmailProtector.DecryptedLink.EmailAddress, SenderEmailTextBox.Text, SubjectTextBox.Text, MessageTextBox.Value);
				if (sendResult) {
					validatorHelper.Message = Resources.EmailEncoder.Forms_MailForm_MessageWasSent;
				} else {
					validatorHelper.AddError(Resources.EmailEncoder.Forms_MailForm_SendMailFailed);
				}
				// Whether sending succeeded or not, the inputs are hidden so only the message and
				// possibly the back button remain.
				BackgroundLiteral.Visible = false;
				InstructionsLiteral.Visible = false;
				mailFormDiv.Visible = false;
				SendButton.Visible = false;
				((Control) ValidatorControl).Visible = false;
				if (EmailProtector.GoBackUrl != null) {
					BackButton.Visible = true;
				}
				//tell EE_Script to display only Close Btn and hide Send Btn
				script +=
					@"var buttonDiv = document.getElementById('eeButtonDiv');
                buttonDiv.innerHTML = '<input type=""button"" value=""" + Resources.EmailEncoder.Forms_Buttons_Close + @""" onclick=""javascript:smwee.hideEEDialog();"" class=""ee-button"" />';
                var closeBtn = document.getElementById('" + BackButton.ClientID + @"');
			    if(closeBtn){ closeBtn.style.display = 'none'; }";
			} else { //tell EE_Script to display button Send and close btn and input fields
				// {0} is the JavaScript-encoded link query in quotes, {1} to {3} are the client
				// IDs of the subject, message and sender fields, and {4} and {5} are the
				// validator's input and value field IDs. A missing control becomes a literal null,
				// so without a validator the call ends in ",null,null);".
				string onclick = "javascript:smwee.submitEEMailForm('{0}', {1},{2},{3},{4},{5});";
				string scriptOc = string.Format(onclick, HttpUtility.JavaScriptStringEncode(LinkQuery),
				                                SubjectTextBox == null ? "null" : "'" + SubjectTextBox.ClientID + "'",
				                                MessageTextBox == null ? "null" : "'" + MessageTextBox.ClientID + "'",
				                                SenderEmailTextBox == null
				                                	? "null"
				                                	: "'" + SenderEmailTextBox.ClientID + "'",
				                                ValidatorControl == null ? "null" : "'" + ValidatorControl.InputFieldId + "'",
				                                ValidatorControl == null ? "null" : "'" + ValidatorControl.ValueFieldId + "'");
				// scriptOc is encoded again because it sits inside a double-quoted JavaScript
				// literal that is then written into an onclick attribute; the server Send and Back
				// buttons are hidden in favour of the scripted ones.
				script +=
					@"var buttonDiv = document.getElementById('eeButtonDiv');
                var oc = """ + HttpUtility.JavaScriptStringEncode(scriptOc) + @""";
                buttonDiv.innerHTML = '<input type=""button"" value=""" + Resources.EmailEncoder.Forms_Buttons_Send +
					@""" class=""ee-button"" onclick=""'+oc+'"" />';
                buttonDiv.innerHTML += '<input type=""button"" value=""" + Resources.EmailEncoder.Forms_Buttons_Cancel + @""" onclick=""javascript:smwee.hideEEDialog();"" class=""ee-button"" />';
			    var sendBtn = document.getElementById('" + SendButton.ClientID + @"');
			    if(sendBtn){sendBtn.style.display = 'none';}
                var closeBtn = document.getElementById('" + BackButton.ClientID + @"');
			    if(closeBtn){ closeBtn.style.display = 'none'; }";
			}
			script += @"
//]]>
			</script>";
			// If Page_Load hid eeScriptDiv, this script is set but not rendered.
			eeScriptDiv.InnerHtml = script;
			validatorHelper.Render();
		}

		/// <summary>
		/// Uses the configured MailFormSender unless SetSenderAsSender makes the visitor's address
		/// the From address; otherwise that address is appended to the body. Because MailUtil mails
		/// its copy to the From address it receives, the copy reaches the visitor only when
		/// SetSenderAsSender is on.
		/// </summary>
		private bool CreateAndSendMail(string toAddress, string senderAddress, string subject, string message) {
			var sender = EmailEncoderModule.Config.MailFormSender;
			if (!string.IsNullOrEmpty(senderAddress)) {
				if (EmailEncoderModule.Config.SetSenderAsSender) {
					sender = senderAddress;
				} else {
					message += "\n\n" + Resources.EmailEncoder.MailUtil_SendMail_SenderEmail + ": " + senderAddress;
				}
			}

			if (EmailEncoderModule.Config.ShowMailFormInfoText) {
				message += "\n\n" + Resources.EmailEncoder.MailUtil_SendMail_InfoText;
			}
			return MailUtil.SendMail(toAddress, sender, subject, message);
		}
	}
}
