/*
 * Turns a link into salt and ciphertext query parameters, reverses that for the protector page,
 * and collects the stylesheet and script includes and the control paths a page needs to show the
 * protector. Subclasses assign m_formControlPath and m_subControlPath in their constructors and
 * may append more includes to the protected lists, which the base constructor fills first.
 * CreateEncryptedLinkParameters writes the values as parameters "s" and "e", which the protector
 * page reads back and passes to Decrypt. GenerateSalt and Encrypt form a separate pair that work
 * on base64 strings.
 */
namespace EmailEncoder.Core.EmailProtector {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Se.AlteTec;
    using Se.AlteTec.Collections.Generic;
    using Se.AlteTec.Web;

    public abstract class EmailProtectorBase : IEmailProtector {
        /// <summary>
        /// Defaults to UTF-8 and can be replaced through the Encoding property.
        /// </summary>
        private Encoding _encoding = Encoding.UTF8;
        protected readonly List<StyleInclude> m_additionalStyleIncludes = new List<StyleInclude>();
        protected readonly UniqueList<string> m_additionalScriptIncludes = new UniqueList<string>();
        /// <summary>
        /// Shared by all instances and filled on first use by ScriptUri.
        /// </summary>
        private static string _scriptUri;
        protected string m_docType =
            "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">";
        /// <summary>
        /// Both stay null unless a subclass constructor assigns them; a null or empty form path
        /// makes the protector page load no form.
        /// </summary>
        protected string m_formControlPath;
        protected string m_subControlPath;

        protected EmailProtectorBase() {
            // Every protector starts with the common stylesheet and script, so subclasses only
            // append their own.
            m_additionalStyleIncludes.Add(
                new StyleInclude(JScriptUtil.ApplicationBasePath + "EmailEncoder/Styles/eeStyle.css"));
            m_additionalScriptIncludes.Add(ScriptUri);
        }

        private static string ScriptUri {
            get {
                // The minified script path is passed before the plain one, and the result is kept
                // for all later calls; a null result is looked up again on the next access.
                if (_scriptUri == null)
                    _scriptUri = EmailEncoderModuleConfiguration.FindExistingFilePath(
                        JScriptUtil.ApplicationBasePath + "EmailEncoder/Scripts/EmailEncoderEmailProtectorBase-min.js",
                        JScriptUtil.ApplicationBasePath + "EmailEncoder/Scripts/EmailEncoderEmailProtectorBase.js");
                return _scriptUri;
            }
        }

        #region IEmailProtector Members

        /// <summary>
        ///     Returns a collection of additional styles and ids for the control
        /// </summary>
        public IEnumerable<StyleInclude> AdditionalStyleIncludes {
            get { return m_additionalStyleIncludes; }
        }

        /// <summary>
        ///     Returns a collection of additional scripts for the control
        /// </summary>
        public IEnumerable<string> AdditionalScriptIncludes {
            get { return m_additionalScriptIncludes; }
        }

        public Encoding Encoding {
            get { return _encoding; }
            set { _encoding = value; }
        }

        public string DocType {
            get { return m_docType; }
        }

        /// <summary>
        ///     Path to the form control to display
        /// </summary>
        public virtual string FormControlPath {
            get { return m_formControlPath; }
        }

        /// <summary>
        ///     Path to the sub control to display
        /// </summary>
        public virtual string SubControlPath {
            get { return m_subControlPath; }
        }

        public LinkHelper CurrentLink { get; set; }

        /// <summary>
        ///     Converts a link to an encrypted parameter string
        /// </summary>
        /// <param name="link">The link (will be converted into an absolute link for normal links)</param>
        /// <param name="requestedUri">The uri that was requested</param>
        /// <returns>url-encoded encrypted link</returns>
        public virtual ParameterString CreateEncryptedLinkParameters(string link, Uri requestedUri) {
            var lh = new LinkHelper(link);
            // Only normal links are made absolute against the requested URI; other link types are
            // encrypted as given.
            if (lh.LinkType == LinkType.Normal) {
                link = lh.CreateAbsoluteLink(requestedUri);
            }

            // The encryptor chooses the salt here; salt and ciphertext are then base64 encoded so
            // both can travel as URL parameters.
            var encr = EmailEncryptor.EncryptText(link);

            var pstr = new ParameterString();
            pstr.Add("s", Convert.ToBase64String(encr.Salt));
            pstr.Add("e", Convert.ToBase64String(encr.Data));

            return pstr;
        }

        /// <summary>
        ///     Decrypts the data.
        /// </summary>
        /// <param name="salt">The salt to use to decrypt.</param>
        /// <param name="encryptedData">The data to decrypt</param>
        /// <returns>The decrypted link.</returns>
        public virtual string Decrypt(string salt, string encryptedData) {
            try {
                // Any failure while building or decrypting the data is rethrown as
                // ApplicationException, with the original exception kept as the inner exception.
                EncryptedData ed = new EncryptedData(salt, encryptedData);
                return EmailEncryptor.DecryptText(ed);
            } catch (Exception ex) {
                throw new ApplicationException(string.Format("Cannot decrypt data '{0}' with salt '{1}'", encryptedData, salt), ex);
            }
        }

        public string GenerateSalt() {
            byte[] salt = EmailEncryptor.GenerateSalt();
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// Expects a salt in the base64 form that GenerateSalt returns, and a malformed salt raises
        /// ApplicationException. Only the ciphertext is returned, so the caller must keep the salt
        /// in order to decrypt.
        /// </summary>
        public string Encrypt(string salt, string text) {
            byte[] saltb;

            try {
                saltb = Convert.FromBase64String(salt);
            } catch (Exception ex) {
                throw new ApplicationException(string.Format("Cannot convert salt base64 string '{0}'", salt), ex);
            }

            byte[] data = EmailEncryptor.EncryptText(saltb, text);

            return Convert.ToBase64String(data);
        }

        #endregion
    }
}
