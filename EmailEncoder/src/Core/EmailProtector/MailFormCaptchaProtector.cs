/*
 * A MailFormProtector preset that passes a CaptchaProtector to its base constructor.
 */
using System.Net.Mail;
using System.Web;

namespace EmailEncoder.Core.EmailProtector {
	public class  MailFormCaptchaProtector : MailFormProtector {

		public MailFormCaptchaProtector()
			: base(new CaptchaProtector()) {}
	}
}
