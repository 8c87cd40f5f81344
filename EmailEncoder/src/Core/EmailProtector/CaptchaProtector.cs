/*
 * Sets up the shared protector base to show a captcha control inside the empty form page. It also
 * loads a remote captcha script and serves the dialog with an XHTML 1.0 Transitional doctype.
 */
using System.Web.UI;

namespace EmailEncoder.Core.EmailProtector
{
    public class CaptchaProtector : EmailProtectorBase
    {
        public const string DefaultFormControlPath = "~/EmailEncoder/Forms/EmptyForm.ascx";
        public const string DefaultSubControlPath = "~/EmailEncoder/Controls/Captcha.ascx";

        public CaptchaProtector()
        {
            m_formControlPath = DefaultFormControlPath;
            m_subControlPath = DefaultSubControlPath;

            m_additionalScriptIncludes.Add("http://www.google.com/recaptcha/api/js/recaptcha_ajax.js");
            m_docType = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">";
        }
    }
}
