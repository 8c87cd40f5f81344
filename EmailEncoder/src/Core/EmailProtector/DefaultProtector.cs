/*
 * Protects links without a dialog: a DefaultEncoder tied to the current Encoding encrypts link
 * text, and the page gets one script include. No salt is used. GenerateSalt returns null and the
 * salt arguments are ignored, so callers such as ImageUrlBuilder add no salt parameter. Form paths
 * and style includes are null, and the doctype is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Se.AlteTec;
using Se.AlteTec.Web;

namespace EmailEncoder.Core.EmailProtector
{
    public class DefaultProtector : IEmailProtector
    {
        private static string _scriptUri;
        private readonly IEnumerable<string> _additionalScriptIncludes;
        private Encoding _encoding = Encoding.UTF8;
        private DefaultEncoder _scriptEncoder;

        public DefaultProtector()
        {
            // The list is built per instance from the static ScriptUri, so every instance points
            // at the same script path.
            _additionalScriptIncludes = new[] {ScriptUri};
        }

        private static string ScriptUri
        {
            get
            {
                // The path is computed on first use and then cached for the process.
                // FindExistingFilePath chooses between the minified and the full script path, and
                // a fixed query suffix is appended.
                if (_scriptUri == null)
                {
                    var basePath = JScriptUtil.ApplicationBasePath;

                    // Argument constructed hardcoded here instead
                    // of using ScriptUriArgument to avoid cyclic reference during initialization
                    var scriptFilepath = EmailEncoderModuleConfiguration.FindExistingFilePath
                        (
                            basePath + "EmailEncoder/Scripts/EmailEncoderDefaultProtector-min.js",
                            basePath + "EmailEncoder/Scripts/EmailEncoderDefaultProtector.js");
                    _scriptUri = scriptFilepath + "?v2.0.4";
                }
                return _scriptUri;
            }
        }

        public Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                // Replacing the encoding drops the cached encoder, so ScriptEncoder rebuilds it
                // for the new encoding. Setting an equal encoding keeps the current encoder.
                if (!object.Equals(_encoding, value))
                {
                    _encoding = value;
                    _scriptEncoder = null;
                }
            }
        }

        public string FormControlPath
        {
            get { return null; }
        }

        public string SubControlPath
        {
            get { return null; }
        }

        public string DocType
        {
            get { return "";}
        }

        public IEnumerable<string> AdditionalScriptIncludes
        {
            get { return _additionalScriptIncludes; }
        }

        public IEnumerable<StyleInclude> AdditionalStyleIncludes
        {
            get { return null; }
        }

        private DefaultEncoder ScriptEncoder
        {
            get { return _scriptEncoder ?? (_scriptEncoder = new DefaultEncoder(Encoding)); }
        }

        #region IEmailProtector Members

        public LinkHelper CurrentLink { get; set; }

        public ParameterString CreateEncryptedLinkParameters(string link, Uri uri)
        {
            var parameters = new ParameterString();
            parameters.Add("m", ScriptEncoder.Encrypt(link));
            // contentEncoding tells the receiver which encoding the m value was encrypted in, for
            // example utf-8 with the default encoding.
            parameters.Add(@"contentEncoding", ScriptEncoder.Encoding.BodyName);
            return parameters;
        }

        public string Decrypt(string salt, string encryptedData)
        {
            return ScriptEncoder.Decrypt(encryptedData);
        }

        public string GenerateSalt()
        {
            return null;
        }

        public string Encrypt(string salt, string text)
        {
            return ScriptEncoder.Encrypt(text);
        }
        #endregion
    }
}
