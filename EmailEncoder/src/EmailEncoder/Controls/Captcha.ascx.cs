/*
 * User control that shows a captcha and checks the answer for the email protectors. OnLoad picks
 * the instruction text by the configured protector type and applies the configured keys to the
 * captcha control. Validate computes its result once per control instance and caches it. An empty
 * string means the answer passed, and the localized error text means it failed. When both captcha
 * fields are posted, the challenge and response are sent to the configured verify URL, and a reply
 * beginning with "true" counts as success. Without those fields, the page's own validation
 * decides.
 */
#region Using Directives

using System;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;
using EmailEncoder.Core;
using Recaptcha;

#endregion

namespace EmailEncoder.EmailEncoder.Controls
{
	public class Captcha : UserControl, IValidatorControl
	{
		#region Fields

		private string _errorMessage;

		protected Literal InstructionLiteral;

		protected RecaptchaControl CaptchaControl;

		#endregion

		#region Properties

		public string CaptchaPublicKey
		{
			get
			{
				return EmailEncoderModule.Config.CaptchaPublicKey;
			}
		}

		public string CaptchaPrivateKey
		{
			get
			{
				return EmailEncoderModule.Config.CaptchaPrivateKey;
			}
		}

		public string ValueFieldId
		{
			get
			{
				return "recaptcha_challenge_field";
			}
		}

		public string InputFieldId
		{
			get
			{
				return "recaptcha_response_field";
			}
		}
		#endregion

		#region Event Handlers

		protected override void OnLoad(EventArgs e)
		{
			InstructionLiteral.Text = EmailEncoderModuleConfiguration.Instance.EmailProtectorType == typeof(Core.EmailProtector.CaptchaProtector) ? Resources.EmailEncoder.Protector_Captcha_Instructions : Resources.EmailEncoder.Protector_MailFormCaptcha_Instructions2;

			// Each key is only applied when configured, so an unset key leaves the control's own
			// value.
			if (!String.IsNullOrEmpty(EmailEncoderModule.Config.CaptchaPrivateKey))
			{
				CaptchaControl.PrivateKey = EmailEncoderModule.Config.CaptchaPrivateKey;
			}
			if (!String.IsNullOrEmpty(EmailEncoderModule.Config.CaptchaPublicKey))
			{
				CaptchaControl.PublicKey = EmailEncoderModule.Config.CaptchaPublicKey;
			}

			base.OnLoad(e);
		}

		public string Validate()
		{
			if (_errorMessage != null)
			{
				return _errorMessage;
			}

			// Form field names use '$' where the field ids use '_', so the ids are converted
			// before the Request.Params lookup.
			if (Request.Params[ValueFieldId.Replace("_", "$")] != null && Request.Params[InputFieldId.Replace("_", "$")] != null)
			{
				var webClient = new WebClient();
				webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
				var verifyRequest = "privatekey=" + CaptchaPrivateKey;
				verifyRequest += "&remoteip=" + Request.UserHostAddress;
				verifyRequest += "&challenge=" + Request.Params[ValueFieldId.Replace("_", "$")];
				verifyRequest += "&response=" + Request.Params[InputFieldId.Replace("_", "$")];
				var byteArray = System.Text.Encoding.ASCII.GetBytes(verifyRequest);
				var responseArray = webClient.UploadData(EmailEncoderModule.Config.CaptchaVerifyUrl, "POST", byteArray);
				webClient.Dispose();
				if (System.Text.Encoding.ASCII.GetString(responseArray).StartsWith("true"))
				{
					_errorMessage = string.Empty;
					return _errorMessage;
				}
			}
			else
			{
				if (Page.IsValid)
				{
					_errorMessage = string.Empty;
					return _errorMessage;
				}
			}

			_errorMessage = Resources.EmailEncoder.Protector_Captcha_ErrorValidatingResult;
			return _errorMessage;
		}

		#endregion
	}
}
