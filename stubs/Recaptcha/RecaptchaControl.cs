// Stand-in for the reCAPTCHA service and its Recaptcha.RecaptchaControl, which can't be had.
// The control shows a challenge word and takes the answer; RecaptchaVerifyHandler is the verify
// endpoint (register it in web.config), which answers "true" or "false" as the service does.
// The word is made from the challenge and the private key, so the endpoint checks an answer for
// real without keeping any state.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Recaptcha
{
    public class RecaptchaControl : WebControl, IValidator
    {
        public const string ChallengeField = "recaptcha_challenge_field";
        public const string ResponseField = "recaptcha_response_field";

        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorMessage { get; set; } = "Incorrect";

        /// <summary>
        /// The word that answers the challenge.
        /// </summary>
        public static string GetAnswer(string privateKey, string challenge)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(privateKey ?? "")))
            {
                var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(challenge));
                var word = new StringBuilder();
                for (var i = 0; i < 6; i++)
                    word.Append((char) ('a' + hash[i] % 26));
                return word.ToString();
            }
        }

        public static bool Check(string privateKey, string challenge, string response)
        {
            return !string.IsNullOrEmpty(challenge) && response != null
                   && string.Equals(GetAnswer(privateKey, challenge), response.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Validators.Add(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var challenge = Guid.NewGuid().ToString("N");
            writer.Write("<div id=\"recaptcha_widget\"><span id=\"recaptcha_challenge_word\">{0}</span>", GetAnswer(PrivateKey, challenge));
            writer.Write("<input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{1}\" />", ChallengeField, challenge);
            writer.Write("<input type=\"text\" id=\"{0}\" name=\"{0}\" autocomplete=\"off\" /></div>", ResponseField);
        }

        public void Validate()
        {
            var request = HttpContext.Current.Request;
            IsValid = Check(PrivateKey, request.Form[ChallengeField], request.Form[ResponseField]);
        }
    }

    /// <summary>
    /// The verify endpoint: a POST of privatekey, challenge and response is answered "true" or
    /// "false\nincorrect-captcha-sol".
    /// </summary>
    public class RecaptchaVerifyHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var form = context.Request.Form;
            context.Response.ContentType = "text/plain";
            context.Response.Write(RecaptchaControl.Check(form["privatekey"], form["challenge"], form["response"])
                ? "true\nsuccess" : "false\nincorrect-captcha-sol");
        }
    }
}
