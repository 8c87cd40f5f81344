/*
 * xUnit tests for the text, drawing, XML, web.config and license helpers. They cover tokenizing
 * with grouping tokens, string utilities, and query-string and key/value parsing and printing.
 * They also check colour, pen and point formatting, web.config merging, and a license file that
 * saves, loads and then fails validation.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Se.AlteTec;
using Se.AlteTec.Data;
using Se.AlteTec.Drawing;
using Se.AlteTec.Installation;
using Se.AlteTec.License;
using Se.AlteTec.Text;
using Se.AlteTec.Xml;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void TokenizerKeepsGroupsWhole()
		{
			Color[] colors = ImageUtil.ParseColors("RGB(1, 2, 3), red");
			// Commas inside RGB(...) stay with their group, so the text yields exactly two
			// colours.
			Assert.Equal(new[] { Color.FromArgb(1, 2, 3), Color.FromName("red") }, colors);

			StringTokenizer tokenizer = new StringTokenizer("a,'b,c',(d,[e,f])", ",");
			tokenizer.GroupingTokens = GroupTokenList.DefaultGroupTokens;
			Assert.Equal(new[] { "a", "'b,c'", "(d,[e,f])" }, tokenizer.Split());
			// The search starts at index 4 of "a,b,a,b", so the b at index 2 is skipped and the
			// one at 6 is found.
			Assert.Equal(6, new StringTokenizer("a,b,a,b", ",").IndexOf("b", 4));

			// A group splits its own text only, with the delimiters of its tokenizer.
			StringTokenizer nested = new StringTokenizer("a;(b,c);d", "[;,]");
			nested.TreatDelimitersAsRegularExpressions = true;
			nested.GroupingTokens.Add("(", ")");
			Assert.Equal(new[] { "a", "(b,c)", "d" }, nested.Split());
			// The group's inner text b,c is split by the same [;,] pattern as its tokenizer.
			Assert.Equal(new[] { "b", "c" }, nested.Groups[0].Split());

			// A clone keeps its settings and follows the grouping rules added to it.
			StringTokenizer clone = (StringTokenizer) new StringTokenizer("a,(b,c)", ",").Clone();
			// Without grouping tokens, parentheses are ordinary text and the comma inside them
			// splits.
			Assert.Equal(new[] { "a", "(b", "c)" }, clone.Split());
			clone.GroupingTokens.Add("(", ")");
			Assert.Equal(new[] { "a", "(b,c)" }, clone.Split());
			StringTokenizer unclosed = new StringTokenizer("a,(b", ",");
			unclosed.GroupingTokens.Add("(", ")");
			unclosed.IgnoreMismatchingTokens = true;
			// With IgnoreMismatchingTokens, the unclosed group stays as one piece, and the clone
			// keeps both that setting and the grouping tokens.
			Assert.Equal(new[] { "a", "(b" }, ((StringTokenizer) unclosed.Clone()).Split());
		}

		[Fact]
		public void StringUtilSplitsFindsAndCapitalizes()
		{
			Assert.Equal(new[] { "a", "b", "c" }, StringUtil.Split("a.b.c", "."));
			Assert.Equal(new[] { "a", "b" }, StringUtil.Split("a|b", "|"));
			string found;
			// With true, the markers and the text between them are removed from the result, and
			// the text between them is returned in found.
			Assert.Equal("keep  rest", StringUtil.FindText("keep [a] rest", "[", "]", true, out found));
			Assert.Equal("a", found);
			StringUtil.FindText("--BEGIN PreInstallation\nselect 1\n--END PreInstallation", "--BEGIN PreInstallation", "--END", true, out found);
			// The end marker only has to match its prefix --END. The newline after the begin
			// marker is left out of found, while the one before the end marker is kept.
			Assert.Equal("select 1\n", found);
			// Everything after the first letter is lowercased, and digits are left unchanged.
			Assert.Equal("Big title 2", StringUtil.Capitalize("BIG TITLE 2"));
			// The length argument of 30 cuts the hash to 30 lowercase hex digits.
			Assert.Matches("^[0-9a-f]{30}$", StringUtil.GetMD5Hash("ab", 30));
		}

		[Fact]
		public void ParameterStringParsesAndPrints()
		{
			ParameterString p = new ParameterString("a=1&flag&b=x%2By%20z");
			// Keys match case-insensitively, a key without = has an empty value, and values are
			// URL-decoded, so %2B becomes + and %20 a space.
			Assert.Equal("1", p["A"]);
			Assert.Equal("", p["flag"]);
			Assert.Equal("x+y z", p["b"]);
			Assert.Null(p["missing"]);
			p.Add("a", "2");
			p.Remove("flag");
			// Add replaces the existing value. Printing re-encodes with lowercase escapes and +
			// for space, and parsing the printed form prints the same text again.
			Assert.Equal("a=2&b=x%2by+z", p.ToString());
			Assert.Equal(p.ToString(), new ParameterString(p.ToString()).ToString());

			VirtualUrl url = new VirtualUrl("http://localhost/a%3Fb/c");
			url.Query = p.ToString();
			// Setting Query leaves the escaped %3F in the path untouched.
			Assert.Equal("http://localhost/a%3Fb/c?a=2&b=x%2by+z", url.ToString());
		}

		[Fact]
		public void HashtableStringParsesAndPrints()
		{
			HashtableString h = HashtableString.Parse("font-size:12;color:red", ":", ";");
			// Keys match case-insensitively, and the two-argument indexer returns the fallback for
			// a missing key.
			Assert.Equal("12", h["FONT-SIZE"]);
			Assert.Equal("red", h["color"]);
			Assert.Equal("fallback", h["missing", "fallback"]);
			HashtableString again = HashtableString.Parse(h.ToString(":", ";"), ":", ";");
			Assert.Equal(2, again.Count);
			Assert.Equal("red", again["color"]);
			Assert.Equal("12", BindEvaluator.GetValue("font-size", h));
			// After adding an item with no separator, color still reads red, and the new weight
			// pair is added.
			h.AddRange(HashtableString.Parse("color;weight:bold", ":", ";"));
			Assert.Equal("red", h["color"]);
			Assert.Equal("bold", h["weight"]);
		}

		[Fact]
		public void ColoursPensAndImagesFollowTheirSpecs()
		{
			string rest = "red there";
			// ParseBrush takes the first word and leaves the rest in rest; ParsePen takes both
			// words and sets rest to null.
			Assert.Equal(Color.Red.ToArgb(), ((SolidBrush) ImageUtil.ParseBrush(ref rest)).Color.ToArgb());
			Assert.Equal("there", rest);
			rest = "2 dash";
			Pen pen = ImageUtil.ParsePen(ref rest);
			Assert.Equal(2f, pen.Width);
			Assert.Equal(System.Drawing.Drawing2D.DashStyle.Dash, pen.DashStyle);
			Assert.Null(rest);

			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// A culture with a comma decimal separator checks that points are printed with dots,
			// separated by commas.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
			try
			{
				Assert.Equal("1.5,2,3,4.25", ImageUtil.PointToString(new[] { new PointF(1.5f, 2), new PointF(3, 4.25f) }));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}

			Bitmap picture = new Bitmap(2, 1);
			picture.SetPixel(0, 0, Color.Black);
			picture.SetPixel(1, 0, Color.White);
			Bitmap gif = GifUtil.MakeTransparentGifImage(picture);
			// The black pixel stays fully opaque after the GIF conversion.
			Assert.Equal(255, gif.GetPixel(0, 0).A);
			// Empty text fits any width and comes back empty, without the ellipsis.
			using (Graphics g = Graphics.FromImage(new Bitmap(10, 10)))
				Assert.Equal("", FontUtil.CreateFittingTextString("", SystemFonts.DefaultFont, g, 100, "..."));
		}

		[Fact]
		public void WebConfigurationMergesIntoTheFoldersWebConfig()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			WebConfigurationUtil util = new WebConfigurationUtil(folder);
			Assert.Null(util.GetApplicationSetting("key"));

			// Setting the same key twice keeps only the last value.
			util.SetApplicationSetting("key", "one");
			util.SetApplicationSetting("key", "two");
			Assert.Equal("two", util.GetApplicationSetting("key"));

			XmlDocument fragment = new XmlDocument();
			fragment.LoadXml("<WebConfig><system.web><httpModules><add name='m' type='T' /></httpModules></system.web></WebConfig>");
			util.MergeXmlData(fragment.DocumentElement);
			// A second merge of the same fragment must not add a second module.
			util.MergeXmlData(fragment.DocumentElement);

			XmlDocument webConfig = new XmlDocument();
			webConfig.Load(Path.Combine(folder, "web.config"));
			Assert.Equal(1, webConfig.SelectNodes("/configuration/system.web/httpModules/add[@name='m']").Count);
			// Merging the fragment leaves the existing application setting unchanged.
			Assert.Equal("two", util.GetApplicationSetting("key"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public void XmlMergeCopiesContentAndSkipsUniqueElements()
		{
			XmlDocument dest = new XmlDocument();
			dest.LoadXml("<c xmlns:p='urn:p'><p:a /><u /></c>");
			XmlDocument src = new XmlDocument();
			src.LoadXml("<c xmlns:p='urn:p'><p:a /><u k='2' _uniqueElementInParent='true' /><t x='1'>text<!--note--><![CDATA[<d>]]></t></c>");
			// u already exists and is marked unique in its parent, so its k attribute is not
			// merged. The new t element is copied with its attribute, text, comment and CDATA, and
			// the marker attribute does not appear in the result.
			Assert.True(XmlUtil.MergeXml(dest.DocumentElement, src.DocumentElement));
			Assert.Equal("<c xmlns:p=\"urn:p\"><p:a /><u /><t x=\"1\">text<!--note--><![CDATA[<d>]]></t></c>", dest.OuterXml);

			XmlDocument copy = new XmlDocument();
			// Cloning into an empty document makes the copied t its root element.
			XmlUtil.CloneNode(copy, src.DocumentElement.LastChild, true, null, ElementInsertPosition.Last);
			Assert.Equal("<t x=\"1\">text<!--note--><![CDATA[<d>]]></t>", copy.OuterXml);
		}

		[Fact]
		public void LicenseFileLoadsButIsRefused()
		{
			LicenseData data = new LicenseData();
			data.Name = "EmailEncoder";
			data.LicenseId = 7;
			LicenseFile file = new LicenseFile();
			file.SetLicense(data);
			string path = Path.GetTempFileName();
			file.SaveToXmlFile(path);

			LicenseData loaded = LicenseFile.GetFromXmlFile(path)["EmailEncoder"];
			Assert.Equal(7, loaded.LicenseId);
			// The license is never signed, so it saves and loads intact, but validating it against
			// LicenseRuntime.DefaultPublicKey throws.
			Assert.ThrowsAny<Exception>(() => loaded.Validate(LicenseRuntime.DefaultPublicKey));
			File.Delete(path);
		}
	}
}
