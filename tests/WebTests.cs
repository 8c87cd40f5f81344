/*
 * Checks the EmailEncoder output filter, HTML splitter, embed handler, protectors and encoders,
 * both through whole sites built by SiteHost and by calling the classes directly. Filter feeds
 * text to EmailEncoderFilter in separate writes, and DecryptFirstLink turns the first encoded link
 * of a page back into its plain target, so tests can confirm that a link is hidden yet still
 * correct. ParseInMode changes the shared EmailEncoderModuleConfiguration.Instance and puts it
 * back, so it must not be left set after a test. Solve reads the math form and is also used by
 * MailFormTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using EmailEncoder.Core;
using EmailEncoder.Core.EmailProtector;
using Se.AlteTec.Web;
using Xunit;

namespace Tests
{
	public class WebTests
	{
		/// <summary>
		/// The page holds three things to encode: a plain address in text, a mailto link, and a
		/// callto address.
		/// </summary>
		private const string Page = "<html><head><title>t</title></head><body><p>Write to info@example.com.</p>"
			+ "<a href=\"mailto:support@example.com\">Mail us</a> or dial callto://echo456 </body></html>";

		internal static string Filter(params string[] writes)
		{
			MemoryStream output = new MemoryStream();
			// The URI gives the filter a page address, which the encoded links are written
			// relative to.
			EmailEncoderFilter filter = new EmailEncoderFilter(output, new UTF8Encoding(false), new Uri("http://localhost/Default.aspx"));
			foreach (string text in writes)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				filter.Write(bytes, 0, bytes.Length);
				// Flushing after every write makes each piece reach the filter on its own, as in a
				// response sent in chunks.
				filter.Flush();
			}
			// Closing pushes out anything the filter still holds and adds its trailing output
			// before the stream is read.
			filter.Close();
			return Encoding.UTF8.GetString(output.ToArray());
		}

		internal static string DecryptFirstLink(string html)
		{
			// Only the first embed link with both s and e parameters is decrypted; both values are
			// URL-decoded first because the page carries them escaped.
			Match link = Regex.Match(html, "href=\"EmailEncoderEmbed.aspx\\?s=([^&]+)&e=([^\"]+)\"");
			return new MailFormMathProblemProtector().Decrypt(HttpUtility.UrlDecode(link.Groups[1].Value), HttpUtility.UrlDecode(link.Groups[2].Value));
		}

		[Fact]
		public void SiteEncodesItsPages()
		{
			SiteHost site = SiteHost.Create(new Dictionary<string, string>());
			string page = site.Request("Default.aspx", "", null, null);
			// With no settings the page must contain neither a quoted address nor the plain text
			// address, only the shortened form.
			Assert.DoesNotContain("@example.com\"", page);
			Assert.DoesNotContain("info@example.com", page);
			Assert.Contains("in...@example.com", page);
			// The script include and the emailEncoder init call must both come before the closing
			// head tag.
			Assert.Matches("<script type=\"text/javascript\" src=\"/EmailEncoder/Scripts/EmailEncoder.js\"></script>(.|\\n)*new emailEncoder\\('/',false,false\\)(.|\\n)*</head>", page);
			Assert.Contains("<!--EmailEncoderModule License error: License file", page);
			// Without a valid license file, the decrypted link has an unregistered-version subject
			// appended to it.
			Assert.Equal("mailto:support@example.com?subject=This%20email%20has%20passed%20an%20Unregistered%20version%20of%20EmailEncoder%20by%20Examplesoft", DecryptFirstLink(page));

			// A redirect to a mailto target passes through unencoded; the response text starts
			// with the status, then header lines.
			string redirect = site.Request("TestResponseRedirectToEmail.aspx", "redirectTo=a@b.c", null, null);
			Assert.StartsWith("302\n", redirect);
			Assert.Contains("Location: mailto:a@b.c\n", redirect);
		}

		[Fact]
		public void OlderModuleEncodesThroughTheSameFilter()
		{
			// Each pair rewrites the site's config text: the module type is swapped and a settings
			// section is added for it, while the page still goes through the same encoding.
			SiteHost site = SiteHost.Create(new Dictionary<string, string>
				{
					{ "EmailEncoder.Core.EmailEncoderModule, EmailEncoder", "Se.AlteTec.Web.EmailEncoderModule, EmailEncoder" },
					// its own settings, in which "ansi" names the system's code page
					{ "<configSections>", "<configSections><sectionGroup name=\"se.alteTec.web\"><section name=\"emailEncoderModule\" type=\"System.Configuration.NameValueSectionHandler, System\" /></sectionGroup>" },
					{ "</configuration>", "<se.alteTec.web><emailEncoderModule><add key=\"ContentEncoding\" value=\"ansi\" /></emailEncoderModule></se.alteTec.web></configuration>" }
				});
			string page = site.Request("Default.aspx", "", null, null);
			Assert.Contains("in...@example.com", page);
			Assert.StartsWith("mailto:support@example.com?subject=", DecryptFirstLink(page));
			Assert.Contains("<!--EmailEncoderModule License error:", page);
		}

		[Fact]
		public void DisableRulesLeavePagesAsTheyAre()
		{
			// The stock Default page is copied under other names so the path rules can be checked
			// on identical content.
			string page = File.ReadAllText(Path.Combine(SiteHost.Root, "Default.aspx"));
			string plain = "<%@ Page Language=\"C#\" %><html><head></head><body><% {0} %>info@example.com</body></html>";
			SiteHost site = SiteHost.Create(new Dictionary<string, string>
				{
					{ "DisableVirtualPathStartingWith", "/private" },
					{ "DisableVirtualPathEndingWith", "-plain.aspx" },
					{ "DisableSession", "EncodingOff=yes" },
					{ "DisableEncodingForAuthenticatedUsers", "true" },
				},
				"private.aspx", page,
				"Default-plain.aspx", page,
				"session.aspx", string.Format(plain, "Session[\"EncodingOff\"] = Request[\"off\"];"),
				"user.aspx", string.Format(plain, "Context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(\"joe\"), null);"),
				"request.aspx", string.Format(plain, "EmailEncoder.Core.EmailEncoderModule.DisableForCurrentRequest();"),
				"validated.aspx", string.Format(plain, "Session[\"EmailEncoderValidated\"] = true;"),
				"text.aspx", string.Format(plain, "Response.ContentType = \"text/plain\";"),
				"disabled.aspx", string.Format(plain, "EmailEncoder.Core.EmailEncoderModule.Enabled = false;"));

			// Neither an unrelated query value nor off=no disables encoding, because
			// DisableSession compares against the value yes.
			Assert.Contains("in...@example.com", site.Request("Default.aspx", "other=1", null, null));
			Assert.Contains("in...@example.com", site.Request("session.aspx", "off=no", null, null));
			// Each request meets one disabling condition: a query switch, a path prefix or suffix,
			// off=YES matching the session rule regardless of case, a signed-in user, a
			// per-request switch, a validated session, a non-HTML content type, or the module
			// switched off.
			foreach (string request in new[] { "Default.aspx?noencode=1", "private.aspx", "Default-plain.aspx", "session.aspx?off=YES",
				"user.aspx", "request.aspx", "validated.aspx", "text.aspx", "disabled.aspx" })
			{
				string[] parts = request.Split('?');
				string answer = site.Request(parts[0], parts.Length > 1 ? parts[1] : "", null, null);
				Assert.Contains("info@example.com", answer);
				// A disabled page also gets no license comment, so the module adds nothing at all.
				Assert.DoesNotContain("License error", answer);
			}
		}

		[Fact]
		public void ParserEncodesByMode()
		{
			// Each mode changes how text addresses are written: an image, an image with
			// replace=false, a span, a shortened address, or nothing.
			Assert.Contains("<img class=\"emailEncoderImage\" src=\"EmailEncoderEmbed.aspx?it=", ParseInMode(EmailEncodeModes.TextAndImage));
			Assert.Contains("&replace=false\"/>", ParseInMode(EmailEncodeModes.Image));
			Assert.Contains("<span title=\"EmailEncoderEmbed.aspx?it=", ParseInMode(EmailEncodeModes.Text));
			Assert.Contains("Write to in...@example.com.", ParseInMode(EmailEncodeModes.PartOfOrignal));
			// In the shortened mode the callto address loses its digits as well, becoming echo
			// followed by three dots.
			Assert.Contains("dial callto://echo...</body>", ParseInMode(EmailEncodeModes.PartOfOrignal));
			string none = ParseInMode(EmailEncodeModes.None);
			Assert.Contains("Write to info@example.com.", none);
			Assert.Contains("dial callto://echo456 ", none);
			// Whatever the text mode, mailto links are always encrypted and the init script is
			// always placed before the closing head tag.
			foreach (EmailEncodeModes mode in new[] { EmailEncodeModes.TextAndImage, EmailEncodeModes.Image, EmailEncodeModes.Text, EmailEncodeModes.PartOfOrignal, EmailEncodeModes.None })
			{
				string html = ParseInMode(mode);
				Assert.DoesNotContain("mailto:", html);
				Assert.StartsWith("mailto:support@example.com?subject=", DecryptFirstLink(html));
				Assert.Matches("new emailEncoder(.|\\n)*</head>", html);
			}
		}

		private static string ParseInMode(EmailEncodeModes mode)
		{
			// The mode lives on a shared singleton, so it is reset to NotDefined in finally even
			// if filtering throws.
			EmailEncoderModuleConfiguration.Instance.EmailEncoderMode = mode;
			try
			{
				return Filter(Page);
			}
			finally
			{
				EmailEncoderModuleConfiguration.Instance.EmailEncoderMode = EmailEncodeModes.NotDefined;
			}
		}

		[Fact]
		public void FilterGetsTagsAndCharactersCutAcrossWrites()
		{
			// The writes cut the anchor tag inside its attribute name and the address inside its
			// domain; the filter must join both pieces before encoding them.
			string html = Filter("<html><head></head><body><a hr", "ef=\"mailto:x@example.se\">Mail</a> Mailå x@exampl", "e.se</body></html>");
			Assert.Contains("title=\"Encrypted Address\">Mail</a>", html);
			Assert.StartsWith("mailto:x@example.se", DecryptFirstLink(html));
			// The character å is two bytes in UTF-8 and must come out unchanged.
			Assert.Contains("Mailå x...@example.se</body>", html);

			// Filtering a fragment with no head still returns its text first, with å intact.
			string bytes = Filter("Mail\u00e5"); // a trailing script is added when the page had no </head>
			Assert.StartsWith("Mail\u00e5", bytes);

			MemoryStream tagged = new MemoryStream();
			HttpDocumentTaggerFilter tagger = new HttpDocumentTaggerFilter(tagged, new UTF8Encoding(false), null, "<!--t-->", HtmlDocumentPosition.BeforeBodyEnd);
			byte[] page = Encoding.UTF8.GetBytes("<body>\u00e5</body>");
			// Seven bytes cover "<body>" and only the first byte of å, so the tagger must hold the
			// half character until the next write.
			tagger.Write(page, 0, 7);
			tagger.Write(page, 7, page.Length - 7);
			tagger.Close();
			// The tag is inserted just before the closing body tag.
			Assert.Equal("<body>\u00e5<!--t--></body>", Encoding.UTF8.GetString(tagged.ToArray()));
		}

		[Fact]
		public void SplitterKeepsMarkupWholeAndInOrder()
		{
			string html = "<p class='a>b'>x@y.se</p><!-- a@b.se --><script>if (a<b) c = 'd@e.se';</script><a href=\"mailto:q@r.se\">";
			// The quoted > inside the class attribute must not end the tag, and a script or
			// comment must come back as Ignored so the addresses in them are left alone.
			HtmlSegment[] segments = new HtmlSplitter().SplitHtml(html);
			StringBuilder joined = new StringBuilder();
			foreach (HtmlSegment segment in segments)
				joined.Append(segment.Text);
			// Joining every segment's text must rebuild the input exactly, with nothing lost or
			// reordered.
			Assert.Equal(html, joined.ToString());
			Assert.Equal(HtmlSegmentType.Tag, segments[0].Type);
			Assert.Equal("<p class='a>b'>", segments[0].Text);
			Assert.Equal(HtmlSegmentType.Content, segments[1].Type);
			Assert.Contains(segments, s => s.Type == HtmlSegmentType.Ignored && s.Text.Contains("d@e.se"));
			Assert.Contains(segments, s => s.Type == HtmlSegmentType.Ignored && s.Text == "<!-- a@b.se -->");
			Assert.Equal(HtmlSegmentType.Tag, segments[segments.Length - 1].Type);
			// A tag that is not closed is refused; the output filter never hands one over.
			Assert.ThrowsAny<Exception>(() => new HtmlSplitter().SplitHtml("<p>x</p><a href=\"mai"));
		}

		[Fact]
		public void ImageUrlBuilderRoundTrips()
		{
			// Every setting is given a value other than its default, so the round trip below has
			// something to check for each one.
			ImageUrlBuilder builder = new ImageUrlBuilder("åsa@example.se")
				{
					Encoding = Encoding.GetEncoding("iso-8859-1"),
					Color = System.Drawing.Color.FromArgb(1, 2, 3),
					BackgroundColor = System.Drawing.Color.FromArgb(200, 201, 202),
					Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
					Padding = new System.Windows.Forms.Padding(10, 5, 10, 3),
					MinSize = new System.Drawing.Size(60, 25)
				};
			string url = builder.ToString();
			Assert.StartsWith("EmailEncoderEmbed.aspx?ite=", url);
			// The address must not show in the URL in readable form.
			Assert.DoesNotContain("example", url);
			// The browser turns the &amp; of the img src back into & before the handler parses it.
			ImageUrlBuilder parsed = ImageUrlBuilder.Parse(HttpUtility.HtmlDecode(url.Substring(url.IndexOf('?') + 1)));
			// ToUniqueString compares all settings at once; the encoding is checked by name
			// because it may come back as a different instance.
			Assert.Equal(builder.ToUniqueString(), parsed.ToUniqueString());
			Assert.Equal("iso-8859-1", parsed.Encoding.BodyName);
			// The handler may also get the URL as it stands in the page, with &amp;.
			Assert.Equal(builder.ToUniqueString(), ImageUrlBuilder.Parse(url.Substring(url.IndexOf('?') + 1)).ToUniqueString());
		}

		[Fact]
		public void EmbedHandlerDrawsImagesAndLeadsLinksOn()
		{
			SiteHost site = SiteHost.Create(new Dictionary<string, string> { { "EmailEncoderMode", "TextAndImage" } });
			Visitor visitor = new Visitor(site);
			string page = visitor.Request("Default.aspx");
			// The image URL is read from the page, so the request carries exactly what the filter
			// wrote.
			string image = visitor.Request(Regex.Match(page, "<img class=\"emailEncoderImage\" src=\"([^\"]*)\"").Groups[1].Value);
			Assert.StartsWith("200\n", image);
			Assert.Contains("Content-Type: image/png", image);
			string link = visitor.Request(Regex.Match(page, "href=\"(EmailEncoderEmbed.aspx[^\"]*)\"").Groups[1].Value);
			Assert.StartsWith("302\n", link);
			// Following an encoded link redirects to the protector page with the same s and e
			// parameters.
			Assert.Matches("Location: /EmailEncoder/EmailProtector.aspx\\?s=[^&]+&e=", link);
			// A resource missing from the named assembly gives 404.
			Assert.StartsWith("404\n", visitor.Request("EmailEncoderEmbed.aspx?a=System&t=missing.js"));
			string script = visitor.Request("EmailEncoderEmbed.aspx?a=Tests&t=Tests.Embedded.js");
			Assert.StartsWith("200\n", script);
			// A served script is wrapped in a call with a hex string, which JScriptEncoder decodes
			// back to the source, non-ASCII text included.
			Assert.Equal("var greeting = 'Hej på dig';", new JScriptEncoder(Encoding.UTF8).Decrypt(Regex.Match(script, "\\('([0-9a-f]+)'\\)").Groups[1].Value));
			// A command header calls only the library's own methods.
			string command = site.Request("EmailEncoderEmbed.aspx", "", null, null, "TYPE", "System.DateTime, mscorlib", "COMMAND", "get_Now");
			// A TYPE header naming a type outside the library gets "not found", even for a method
			// that exists on that type.
			Assert.Contains("Method named get_Now was not found", command);

			// DefaultProtector uses links with an m parameter and answers with a page that
			// refreshes to the mailto target, shows the decrypted link, and draws it as an image.
			visitor = new Visitor(SiteHost.Create(new Dictionary<string, string> { { "EmailProtectorType", "EmailEncoder.Core.EmailProtector.DefaultProtector, EmailEncoder" } }));
			page = visitor.Request("Default.aspx");
			Assert.Contains("/EmailEncoder/Scripts/EmailEncoderDefaultProtector.js", page);
			string forward = visitor.Request(Regex.Match(page, "href=\"(EmailEncoderEmbed.aspx\\?m=[^\"]*)\"").Groups[1].Value);
			Assert.Contains("<meta http-equiv=\"refresh\" content=\"0;url=mailto:support@example.com?subject=", forward);
			Assert.Contains("Decrypted Link: <br /><a href=\"mailto:support@example.com?subject=", forward);
			Assert.Contains("<img src=\"EmailEncoderEmbed.aspx?it=", forward);
		}

		[Fact]
		public void ProtectorsRevealTheLinkOnlyForTheRightAnswer()
		{
			SiteHost site = SiteHost.Create(new Dictionary<string, string> { { "EmailProtectorType", "EmailEncoder.Core.EmailProtector.MathProblemProtector, EmailEncoder" } });
			Visitor visitor = new Visitor(site);
			string form = visitor.FollowEncodedLink(0);
			Assert.Contains("You may click on links only if you solve the math problem.", form);
			Assert.DoesNotContain("support@example.com", form);
			// An empty answer and a wrong number are both refused without revealing the address.
			foreach (string wrong in new[] { "", "-99" })
			{
				string refused = visitor.Submit(form, "ctl03$validatorControl$MathTextBox", wrong);
				Assert.Contains("Math Problem validation failed!", refused);
				Assert.DoesNotContain("support@example.com", refused);
			}
			string solved = visitor.Submit(form, "ctl03$validatorControl$MathTextBox", Solve(form));
			Assert.Contains("<a href=\"mailto:support@example.com?subject=This%20email%20has%20passed%20an%20Unregistered", solved);
			// A solved problem marks this visitor's session, so later pages show plain addresses;
			// a new visitor without that session still gets encoded ones.
			Assert.Contains("info@example.com", visitor.Request("Default.aspx"));
			Assert.Contains("in...@example.com", new Visitor(site).Request("Default.aspx"));

			visitor = new Visitor(SiteHost.Create(new Dictionary<string, string> { { "EmailProtectorType", "EmailEncoder.Core.EmailProtector.ConfirmProtector, EmailEncoder" } }));
			form = visitor.FollowEncodedLink(0);
			// The .x and .y fields are the click position an image button posts; either button may
			// be the one that reveals the link.
			string first = visitor.Submit(form, "ctl03$FirstChoiceButton.x", "5", "ctl03$FirstChoiceButton.y", "5");
			string second = visitor.Submit(form, "ctl03$SecondChoiceButton.x", "5", "ctl03$SecondChoiceButton.y", "5");
			// The response containing mailto is taken as the yes choice, so the test does not
			// depend on the button order.
			string yes = first.Contains("mailto:") ? first : second, no = first.Contains("mailto:") ? second : first;
			Assert.Contains("<a href=\"mailto:support@example.com?subject=", yes);
			Assert.DoesNotContain("mailto:", no);
			Assert.Contains("type=\"image\"", no);
		}

		/// <summary>
		/// The answer to the math problem that the protector form shows.
		/// </summary>
		internal static string Solve(string form)
		{
			// Captures the left operand, the operator and the right operand just before "=" in the
			// math div.
			GroupCollection equation = Regex.Match(form, "<div class=\"ee-math\">\\s*(\\S+) (\\S+) (\\S+) =").Groups;
			string[] words = { "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };
			// Operands may be words One to Nine or digits; IndexOf gives -1 for a non-word, so 0
			// after adding 1 means parse the digits instead.
			int a = Array.IndexOf(words, equation[1].Value) + 1, b = Array.IndexOf(words, equation[3].Value) + 1;
			if (a == 0) a = int.Parse(equation[1].Value);
			if (b == 0) b = int.Parse(equation[3].Value);
			// "+" or "plus" adds and any other operator subtracts: "Three plus 4 =" gives 7, "Nine
			// - Two =" gives 7.
			return (equation[2].Value == "+" || equation[2].Value == "plus" ? a + b : a - b).ToString();
		}

		[Fact]
		public void EncodersRoundTrip()
		{
			DefaultEncoder encoder = new DefaultEncoder(Encoding.UTF8);
			// The encoded text must hide the address and still decode exactly, å included.
			string encoded = encoder.Encrypt("mailto:åsa@example.se");
			Assert.DoesNotContain("example", encoded);
			Assert.Equal("mailto:åsa@example.se", encoder.Decrypt(encoded));

			EncryptedData data = EmailEncryptor.EncryptText("mailto:a@example.se");
			Assert.Equal("mailto:a@example.se", EmailEncryptor.DecryptText(data));
			byte[] otherSalt = EmailEncryptor.GenerateSalt();
			// A new salt yields different encrypted bytes for the same text.
			Assert.NotEqual(data.Data, EmailEncryptor.EncryptText(otherSalt, "mailto:a@example.se"));
			data.Salt = otherSalt;
			// Decrypting with a salt other than the one used must throw rather than return text.
			Assert.ThrowsAny<Exception>(() => EmailEncryptor.DecryptText(data));
		}
	}
}
