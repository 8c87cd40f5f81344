/*
 * Hides email addresses and callto numbers in an HTML page as it is sent. ParseData splits the
 * page into segments. Plain text goes through EncodeContent, which swaps visible addresses for
 * images, spans or shortened text. Selected tags go through EncodeTag, which rewrites their href
 * values into encrypted links built by the injected IEmailProtector. The decode script is put in
 * front of the first </head> tag, and _decodeScriptGenerated records that it was emitted so
 * GetTrailingDecodeScript can skip it. Errors are logged; ParseData rethrows them unless the
 * configuration says to continue.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using EmailEncoder.Core.EmailProtector;
using log4net;
using Se.AlteTec;

#endregion

namespace EmailEncoder.Core
{
	public class EmailEncoderParser
	{
		#region Constants

		internal const string FunctionName = "SMWEE";

		private static readonly ILog Log = LogManager.GetLogger(typeof(EmailEncoderParser));

		#endregion

		#region Fields

		private readonly IEmailProtector _protector;
		private readonly Uri _url;
		private readonly string _language;
		/// <summary>
		/// Set when the decode script has been emitted, either in front of a &lt;/head&gt; tag or
		/// by GetTrailingDecodeScript. Only GetTrailingDecodeScript reads it before emitting.
		/// </summary>
		private bool _decodeScriptGenerated;

		#endregion

		#region Properties

		internal bool DecodeScriptGenerated
		{
			get { return _decodeScriptGenerated; }
		}

		#endregion

		#region Constructors

		public EmailEncoderParser(IEmailProtector protector, Uri requestUrl)
		{
			_protector = protector;
			_url = requestUrl;
		}

		/// <summary>
		/// Sets the current thread's UI culture, so resource strings such as the encrypted-address
		/// title come out in that language. The culture stays set on the thread after the parser is
		/// done. A language that cannot be resolved leaves the culture unchanged.
		/// </summary>
		public EmailEncoderParser(IEmailProtector protector, Uri requestUrl, string language)
		{
			_protector = protector;
			_url = requestUrl;
			_language = language;

			var currentCulture = CreateCulture(_language);
			if (currentCulture != null)
			{
				Thread.CurrentThread.CurrentUICulture = currentCulture;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns an empty string for null or empty input. If an exception is swallowed because
		/// ContinueOnError is set, the original page is returned untouched, since data is only
		/// reassigned after every segment has been processed.
		/// </summary>
		internal string ParseData(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return string.Empty;
			}

			try
			{
				HtmlSplitter splitter = new HtmlSplitter();
				HtmlSegment[] segments = splitter.SplitHtml(data);

				StringBuilder sb = new StringBuilder();

				foreach (HtmlSegment segment in segments)
				{
					switch (segment.Type)
					{
						case HtmlSegmentType.Content:
							sb.Append(EncodeContent(segment.Text));
							break;
						case HtmlSegmentType.Ignored:
							sb.Append(segment.Text);
							break;
						case HtmlSegmentType.Tag:
							// Only tags that start with <a, <area, </head or </body are rewritten;
							// the \b stops tags such as <abbr from matching. All other tags pass
							// through verbatim.
							sb.Append(Regex.IsMatch(segment.Text, @"^<(?:area\b|a\b|/\s*head\b|/\s*body\b)", RegexOptions.IgnoreCase) ? EncodeTag(segment.Text) : segment.Text);
							break;
					}
				}

				data = sb.ToString();
			}
			catch (Exception ex)
			{
				if (EmailEncoderModule.Log.IsErrorEnabled)
				{
					EmailEncoderModule.Log.Error("Error parsing page;" + data, ex);
				}
				if (!EmailEncoderModule.Config.ContinueOnError)
				{
					throw;
				}
			}

			return data;
		}

		private string EncodeTag(string s)
		{
			try
			{
				// Tags shorter than 17 characters, such as a bare </head> of 7, skip the href
				// rewriting but still reach the strip and decode-script steps below.
				if (s.Length >= 17)
				{
					// Evaluate tag e.g. <a href="mailto">... 
					bool mailtoExists = true;
					bool calltoExists = true;
					bool atExists = true;

					// With the precheck on, cheap substring tests skip regex passes that cannot
					// match. With it off, every pass runs.
					if (UseQuickPrecheck)
					{
						mailtoExists = s.IndexOf("mailto", StringComparison.InvariantCultureIgnoreCase) >= 0;
						calltoExists = s.IndexOf("callto", StringComparison.InvariantCultureIgnoreCase) >= 0;
						atExists = s.IndexOf('@') >= 0;
					}
					if (mailtoExists)
					{

						s = Regex.Replace(s,
							@"(<[^<]+)(href\s*=\s*)([""'])\s*(mailto:[^\3]+?)\s*\3",
							MailtoEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled);

						s = Regex.Replace(s,
							@"(<[^<]+)(href\s*=)(\s*)(mailto:[^\s>]+)",
							MailtoEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled);

						s = Regex.Replace(s, @"target\s*=\s*('|"")[^\1]*?\1", "",
							RegexOptions.IgnoreCase | RegexOptions.Compiled);

						// The loose passes catch quoted href values with mailto somewhere inside
						// them, not only at the start, and encrypt the whole value.
						if (EmailEncoderModule.Config.LooseMailtoHref)
						{
							s = Regex.Replace(s,
								@"(<[^<]+)(href\s*=\s*)([""])([^""]*mailto:[^\s""]+[^""]*)""", EncodeHrefAttribute,
								RegexOptions.IgnoreCase | RegexOptions.Compiled);

							s = Regex.Replace(s,
								@"(<[^<]+)(href\s*=\s*)(['])([^']*mailto:[^\s']+[^']*)'", EncodeHrefAttribute,
								RegexOptions.IgnoreCase | RegexOptions.Compiled);
						}
					}

					//Skype links
					if (calltoExists)
					{
						s = Regex.Replace(s,
							@"(<[^<]+)(href\s*=\s*)([""'])\s*(callto:[^\3]+?)\s*\3",
							CalltoEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled);

						s = Regex.Replace(s,
							@"(<[^<]+)(href\s*=)(\s*)(callto:[^\s>]+)",
							CalltoEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled);

						if (EmailEncoderModule.Config.LooseCalltoHref)
						{
							s = Regex.Replace(s,
								@"(<[^<]+)(href\s*=\s*)([""])([^""]*callto:[^\s""]+[^""]*)""", EncodeHrefAttribute,
								RegexOptions.IgnoreCase | RegexOptions.Compiled);

							s = Regex.Replace(s,
								@"(<[^<]+)(href\s*=\s*)(['])([^']*callto:[^\s']+[^']*)'", EncodeHrefAttribute,
								RegexOptions.IgnoreCase | RegexOptions.Compiled);
						}
					}


					// Escape email links.
					if (EmailEncoderModule.LicenseData != null && !EmailEncoderModule.LicenseData.IsDemoLicense)
					{ // if the licens is demo. a link won't be escapet.
						if (atExists)
						{
							// replace - what ever follows after ATTR_NAME="mailto:"
							s = Regex.Replace(s,
							@"
(<[^<]+)				# tag start
(href\s*=\s*)			# href attribute
("")				# attribute value start
(						
	[^""]*?				# pre characters
	\b					# email address start
		[\p{N}\p{L}\p{Pc}\p{Pd}]+	# pre @ address
			@			
		[\p{N}\p{L}\p{Pc}\p{Pd}]+	# domain name
			\.
		[a-zA-Z]{2,6}				# top domain
	\b					# email address stop
	[^""]*?				# littering characters
)					
\3					# attribute value end
",
							EncodeHrefAttribute,
							RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

							s = Regex.Replace(s,
							@"
(<[^<]+)				# tag start
(href\s*=\s*)			# href attribute
(')					# attribute value start
(						
	[^']*?				# pre characters
	\b					# email address start
		[\p{N}\p{L}\p{Pc}\p{Pd}]+	# pre @ address
			@			
		[\p{N}\p{L}\p{Pc}\p{Pd}]+	# domain name
			\.
		[a-zA-Z]{2,6}				# top domain
	\b					# email address stop
	[^']*?				# littering characters
)					
\3					# attribute value end
",
							EncodeHrefAttribute,
							RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
						}
					}
				}
				// Remove non-confirmed mailto links
				if (EmailEncoderModule.Config.StripNotFilteredMailto)
				{
					// Removes any mailto:address text still left in the tag after the passes
					// above.
					s = Regex.Replace(s, @"mailto:\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", "",
						RegexOptions.IgnoreCase | RegexOptions.Compiled);
				}
				if (EmailEncoderModule.Config.StripNotFilteredCallto)
				{
					s = Regex.Replace(s,
						@"()\bcallto://[^/]+/([^>]*>)",
						"$1$2",
						RegexOptions.IgnoreCase | RegexOptions.Compiled);
				}
				// Add decode script
				if (s.Length > 6 && Regex.IsMatch(s, @"</head>", RegexOptions.IgnoreCase))
				{
					// The script is prepended to the tag itself, so it lands just before </head>.
					s = GenerateDecodeScript() + s;
					_decodeScriptGenerated = true;
				}
				return s;

			}
			catch (Exception ex)
			{
				if (EmailEncoderModule.Log.IsErrorEnabled)
				{
					EmailEncoderModule.Log.Error("Error encoding tag " + s, ex);
				}
				// Rethrown so that ParseData decides, via ContinueOnError, whether the page
				// survives.
				throw;
			}
		}

		/// <summary>
		/// Builds, in order: the protector's style includes when RenderCss is on; the encoder
		/// script and the protector's script includes when RenderScripts is on; and an inline
		/// script that creates the client object.
		/// </summary>
		private string GenerateDecodeScript()
		{
			var scriptBuilder = new Se.AlteTec.Web.JScriptBuilder(EmailEncoderFilter.DebugEnabled);

			if (EmailEncoderModuleConfiguration.Instance.RenderCss && _protector.AdditionalStyleIncludes != null)
			{
				foreach (StyleInclude style in _protector.AdditionalStyleIncludes)
				{
					scriptBuilder.AppendLine(style.ToString());
				}
			}

			if (EmailEncoderModuleConfiguration.Instance.RenderScripts)
			{
				scriptBuilder.AppendLine(string.Format("<script type=\"text/javascript\" src=\"{0}\"></script>", EmailEncoderJavaScriptUrl));

				if (_protector.AdditionalScriptIncludes != null)
				{
					foreach (var script in _protector.AdditionalScriptIncludes)
					{
						scriptBuilder.AppendLine(string.Format("<script type=\"text/javascript\" src=\"{0}\"></script>", script));
					}
				}
			}

			scriptBuilder.AppendLine("<script type=\"text/javascript\" >//<![CDATA[");
			// Booleans are lowercased so that True and False become the JavaScript literals true
			// and false.
			scriptBuilder.AppendLine(string.Format("var smwee = new emailEncoder('{0}',{1},{2});", Se.AlteTec.Web.JScriptUtil.ApplicationBasePath, EmailEncoderModule.Config.AddTitleOnMailtoLinks.ToString().ToLower(), EmailEncoderModule.Config.DisableAjaxDialogs.ToString().ToLower()));
			scriptBuilder.AppendLine("//]]>").AppendLine("</script>");

			return scriptBuilder.ToString();
		}

		/// <summary>
		/// Whitespace-only text is returned as is. Both passes are skipped when the mode is None.
		/// </summary>
		private string EncodeContent(string s)
		{
			try
			{
				if (Regex.IsMatch(s, @"^\s*$"))
				{ //no changes needed
					return s;
				}

				// Does content contain callto
				if (s.Length >= 11 && EmailEncoderModule.Config.EmailEncoderMode != EmailEncodeModes.None)
				{
					if (!UseQuickPrecheck || s.IndexOf("callto", StringComparison.InvariantCultureIgnoreCase) >= 0)
					{
						s = Regex.Replace(s,
							@"()\b(callto[://]+[^/]+(?:\s|$))",
							VisibleCallToEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled);
					}
				}

				// Search for non link subscriptions
				if (s.Length >= 6 && EmailEncoderModule.Config.EmailEncoderMode != EmailEncodeModes.None)
				{
					if (!UseQuickPrecheck || s.IndexOf('@') >= 0)
					{
						s = Regex.Replace(s,
							@"
()
(								#email address
	(?:&[\w]+;|&\#\d+;|[\p{N}\p{L}\p{Pc}\p{Pd}\.])+		#pre @ address
		@			
	(?:&[\w]+;|&\#\d+;|[\p{N}\p{L}\p{Pc}\p{Pd}\.])+		#domain name
		\.
	[a-zA-Z]{2,6}				#top domain
)
",
							EmailEvaluator,
							RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
					}
				}
				return s;
			}
			catch (Exception ex)
			{
				if (EmailEncoderModule.Log.IsErrorEnabled)
				{
					EmailEncoderModule.Log.Error("Error encoding content " + s, ex);
				}
				throw;
			}
		}

		#endregion

		#region Other Methods

		private string HandleHrefMatch(string tagStart, string attributeStart, string link, bool appendSubjectIfLicenseFails)
		{
			if (appendSubjectIfLicenseFails)
			{
				string addText = EmailEncoderModule.CalculateSubjectBasedOnLicense();

				if (addText != null)
				{
					addText = "?subject=" + addText.Replace(" ", "%20");
					link = Regex.Replace(link, @"\?.*", "") + addText;
				}
			}
			return string.Format("{0}{1}\"{2}\" title=\"{3}\"", tagStart, attributeStart,
					CreateEncryptedLink(link), Resources.EmailEncoder.EmailEncoderParser_EncryptedAddress);
		}

		/// <summary>
		/// Falls back by stripping the last "-" part, so "sv-SE-x" is tried, then "sv-SE", then
		/// "sv". It returns null once no dash is left, or when the only dash is at index 0.
		/// </summary>
		private static CultureInfo CreateCulture(string language)
		{
			while (!string.IsNullOrEmpty(language))
			{
				// first, try and get language and culture;
				try
				{
					return new CultureInfo(language);
				}
				catch (Exception ex)
				{
					Log.Debug("Error creating CultureInfo for language " + language, ex);
				}
				// then try only language
				int index = language.LastIndexOf("-", StringComparison.Ordinal);
				if (index <= 0)
				{
					return null; // last chance.
				}

				language = language.Substring(0, index);
			}

			return null; // may be null;
		}

		/// <summary>
		/// The protector encrypts the link against the request URL. The language is added as "l",
		/// and the result is EmbedPath followed by "?" and the parameters.
		/// </summary>
		private string CreateEncryptedLink(string link)
		{
			ParameterString encryptedParameters = _protector.CreateEncryptedLinkParameters(link, _url);
			if (!string.IsNullOrEmpty(_language))
			{
				encryptedParameters.Add("l", _language);
			}
			return EmailEncoderModule.Config.EmbedPath + "?" + encryptedParameters;
		}

		private string CreateEncryptedTextImageLink(string text)
		{
			// Decoded first, so entity-encoded characters caught by the content regex reach the
			// image builder as real characters.
			text = HttpUtility.HtmlDecode(text);
			ImageUrlBuilder builder = new ImageUrlBuilder(text) { Encoding = _protector.Encoding };
			return builder.ToString(_protector);
		}

		#endregion

		#region Evaluators

		/// <summary>
		/// Group 3, the quote or whitespace, is dropped, because HandleHrefMatch writes its own
		/// quotes.
		/// </summary>
		private string EncodeHrefAttribute(Match m)
		{
			string hrefTagStart = m.Groups[1].Value;
			string hrefAttributeName = m.Groups[2].Value;
			string email = m.Groups[4].Value;

			return HandleHrefMatch(hrefTagStart, hrefAttributeName, email, false);
		}

		private string MailtoEvaluator(Match m)
		{
			string hrefTagStart = m.Groups[1].Value;
			string hrefAttributeName = m.Groups[2].Value;
			string email = m.Groups[4].Value;

			return HandleHrefMatch(hrefTagStart, hrefAttributeName, email, true);
		}

		private string CalltoEvaluator(Match m)
		{
			string hrefTagStart = m.Groups[1].Value;
			string hrefAttributeName = m.Groups[2].Value;
			string callto = m.Groups[4].Value;
			return HandleHrefMatch(hrefTagStart, hrefAttributeName, callto, false);
		}

		/// <summary>
		/// Falls back to &amp;nbsp; when the mode matches no branch. The equality checks come
		/// first, so a combined mode value only reaches the PartOfOrignal branch if it equals none
		/// of TextAndImage, Image or Text.
		/// </summary>
		private string HandleVisibleTextMatch(Match m)
		{
			string replaceString = m.Groups[1].Value;
			string visibleString = m.Groups[2].Value;
			string visibleData = "&nbsp;";

			if (EmailEncoderModule.Config.EmailEncoderMode == EmailEncodeModes.TextAndImage)
			{
				visibleData = string.Format(
					"<img {0}{1}{2} src=\"{3}\"/>",
					"",
					(EmailEncoderModule.Config.CssClass != null) ? "class=\"" + EmailEncoderModule.Config.CssClass + "\"" : "",
					(EmailEncoderModule.Config.AltTextOnImages != null) ? "alt=\"" + EmailEncoderModule.Config.AltTextOnImages + "\"" : "",
					CreateEncryptedTextImageLink(visibleString));
			}
			else if (EmailEncoderModule.Config.EmailEncoderMode == EmailEncodeModes.Image)
			{
				// Same as the TextAndImage branch, except that the image URL also carries
				// &replace=false.
				visibleData = string.Format(
					"<img {0}{1}{2} src=\"{3}\"/>",
					"",
					(EmailEncoderModule.Config.CssClass != null) ? "class=\"" + EmailEncoderModule.Config.CssClass + "\"" : "",
					(EmailEncoderModule.Config.AltTextOnImages != null) ? "alt=\"" + EmailEncoderModule.Config.AltTextOnImages + "\"" : "",
					CreateEncryptedTextImageLink(visibleString) + "&replace=false");
			}
			else if (EmailEncoderModule.Config.EmailEncoderMode == EmailEncodeModes.Text)
			{
				visibleData =
					"<span title=\"" + CreateEncryptedTextImageLink(visibleString) + "\" >" +
					Resources.EmailEncoder.EmailEncoderParser_EncryptedAddress +
					"</span>";
			}
			else if ((EmailEncoderModule.Config.EmailEncoderMode & EmailEncodeModes.PartOfOrignal) > 0)
			{
				visibleData = CreatePartOfVisibleText(visibleString);
			}

			return replaceString + visibleData;
		}

		private static string CreatePartOfVisibleText(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			//string match "callto://<number>" or "callto:// <number>" - but not "callto: <number>" since skype does not interpret the string.
			Match m = Regex.Match(text, @"^(.*callto[:/]+)(.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			if (m.Success)
			{
				string protocol = m.Groups[1].Value; // protocol
				string address = m.Groups[2].Value; // address
				return protocol + address.Substring(0, (int)Math.Ceiling(address.Length / 2.0)) + "...";
			}
			// match "sdfsadf@sadfkljsdaf.xd"
			m = Regex.Match(text, @"^([^\@]+)(\@.+)$", RegexOptions.Compiled | RegexOptions.Singleline);
			if (m.Success)
			{
				string address = m.Groups[1].Value; // address
				string domain = m.Groups[2].Value; // domain
				return address.Substring(0, (int)Math.Ceiling(address.Length / 2.0)) + "..." + domain;
			}
			// no escapings
			return text;
		}

		private string EmailEvaluator(Match m)
		{
			return HandleVisibleTextMatch(m);
		}

		private string VisibleCallToEvaluator(Match m)
		{
			return HandleVisibleTextMatch(m);
		}

		/// <summary>
		/// Returns null when the script was already emitted; otherwise it builds the script once
		/// and marks it as emitted.
		/// </summary>
		public string GetTrailingDecodeScript()
		{
			if (_decodeScriptGenerated) return null; // The decoding script is already generated
			string decodeScript = GenerateDecodeScript();
			_decodeScriptGenerated = true;
			return decodeScript;
		}

		private static string _emailEncoderJavaScriptUrl;
		/// <summary>
		/// Resolved once and then cached for all instances. FindExistingFilePath is given the
		/// minified path first and the readable one second.
		/// </summary>
		private static string EmailEncoderJavaScriptUrl => _emailEncoderJavaScriptUrl ?? (_emailEncoderJavaScriptUrl = EmailEncoderModuleConfiguration.FindExistingFilePath(
				// Optimized source file
				Se.AlteTec.Web.JScriptUtil.ApplicationBasePath + "EmailEncoder/Scripts/EmailEncoder-min.js",

				// Readable source file
				Se.AlteTec.Web.JScriptUtil.ApplicationBasePath + "EmailEncoder/Scripts/EmailEncoder.js"));


		internal bool UseQuickPrecheck = true;
		#endregion
	}
}
