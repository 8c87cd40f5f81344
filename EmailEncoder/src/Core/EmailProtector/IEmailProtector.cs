using System;
using System.Collections.Generic;
using System.Text;
using EmailEncoder.Core;
using Se.AlteTec;

namespace EmailEncoder.Core.EmailProtector
{
    /// <summary>
    /// This interface enables custom CAPTCHA implmentations.
    /// </summary>
    public interface IEmailProtector
    {
        IEnumerable<String> AdditionalScriptIncludes { get; }
        IEnumerable<StyleInclude> AdditionalStyleIncludes { get; }
        Encoding Encoding { get;  set; }

        LinkHelper CurrentLink { get; set; }

        /// <summary>
        /// The control virtual path to load in the generated form.
        /// </summary>
        string FormControlPath { get; }

        /// <summary>
        /// The controlpath of a control loaded in the webform.
        /// </summary>
        string SubControlPath { get; }

        /// <summary>
        /// Doctype for MailForm.aspx
        /// </summary>
        string DocType { get; }

        /// <summary>
        /// Builds the link parameters carrying the encrypted link. requestedUri is the page the
        /// link was found on.
        /// </summary>
        Se.AlteTec.ParameterString CreateEncryptedLinkParameters(string link, Uri requestedUri);
        /// <summary>
        /// The salt must be the one passed to Encrypt for the same data.
        /// </summary>
        string Decrypt(string salt, string encryptedData);
        string GenerateSalt();
        string Encrypt(string salt, string text);
    }
}
