/*
 * Sends a plain-text mail through an SmtpClient with default configuration and can send a copy
 * back to the sender.
 */
using System;
using System.Net.Mail;

namespace EmailEncoder.Core {
	public class MailUtil {
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof (MailUtil));

		public static bool SendMail(string toAddress, string senderAddress, string subject, string message) {
			try {
				//Send mail to recipient
				using (var mail = new MailMessage(senderAddress, toAddress, subject, message))
				using (var client = new SmtpClient()) {
					client.Send(mail);

					//Send mail to sender
					if(!string.IsNullOrEmpty(senderAddress) && EmailEncoderModule.Config.SendMailFormCopy) {
						var senderSubject = Resources.EmailEncoder.MailUtil_SendMail_Copy + ": " + subject;
						using (var senderMail = new MailMessage(EmailEncoderModule.Config.MailFormSender, senderAddress, senderSubject, message))
							client.Send(senderMail);
					}
					return true;
				}
			} catch (Exception e) {
				// Any exception, even one from the copy after the main mail was sent, is logged
				// and reported as false.
				Log.Error("Error sending mail to: " + toAddress + " from: " + senderAddress, e);
				return false;
			}
		}
	}
}
