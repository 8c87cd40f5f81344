/*
 * Wraps a response stream so that its text passes through an EmailEncoderParser built from the
 * configured protector. The base filter hands each text chunk to ParseText. When the stream
 * closes, BeforeClose writes any trailing decode script before the last flush. The constructor
 * makes the protector and parser once per filter, and both share the filter's encoding.
 */
using System;
using System.IO;
using System.Text;
using EmailEncoder.Core.EmailProtector;
using Se.AlteTec.Web;

namespace EmailEncoder.Core
{
    public class EmailEncoderFilter : HttpOutputTextParserFilter
    {
        private readonly EmailEncoderParser _parser;

        public EmailEncoderFilter(Stream baseStream, Encoding encoding, Uri requestUri)
            :this(baseStream, encoding, requestUri, null)
        {
        }
        
        public EmailEncoderFilter(Stream baseStream, Encoding encoding, Uri requestUri, string language)
            : base(baseStream, encoding)
        {
            if (EmailEncoderModule.Log.IsDebugEnabled)
            {
                EmailEncoderModule.Log.Debug("EmailEncoderFilter applied to " + requestUri) ;
            }

			IEmailProtector protector = EmailEncoderModule.Config.CreateProtector();
            // Encoding here is the filter's own property, which the base constructor has already
            // set, so the protector encrypts in the response's encoding.
            protector.Encoding = Encoding;
            _parser = new EmailEncoderParser(protector, requestUri, language);
        }

        protected override void BeforeClose()
        {
            var script = _parser.GetTrailingDecodeScript();
            if (!string.IsNullOrEmpty(script))
                Write(script);

            base.Flush(false);
        }

		protected override string ParseText(string text)
		{
			return _parser.ParseData(text);
		}

        internal static bool DebugEnabled
        {
            get { return EmailEncoderModuleConfiguration.Instance.Debug; }
        }
    }
}
