using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Se.AlteTec;
using Se.AlteTec.Drawing;
using Se.AlteTec.Installation;
using Se.AlteTec.License;
using Se.AlteTec.Text;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void TokenizerKeepsGroupsWhole()
		{
			Color[] colors = ImageUtil.ParseColors("RGB(1, 2, 3), red");
			Assert.Equal(new[] { Color.FromArgb(1, 2, 3), Color.FromName("red") }, colors);

			StringTokenizer tokenizer = new StringTokenizer("a,'b,c',(d,[e,f])", ",");
			tokenizer.GroupingTokens = GroupTokenList.DefaultGroupTokens;
			Assert.Equal(new[] { "a", "'b,c'", "(d,[e,f])" }, tokenizer.Split());
		}

		[Fact]
		public void ParameterStringParsesAndPrints()
		{
			ParameterString p = new ParameterString("a=1&flag&b=x%2By%20z");
			Assert.Equal("1", p["A"]);
			Assert.Equal("", p["flag"]);
			Assert.Equal("x+y z", p["b"]);
			Assert.Null(p["missing"]);
			p.Add("a", "2");
			p.Remove("flag");
			Assert.Equal("a=2&b=x%2by+z", p.ToString());
			Assert.Equal(p.ToString(), new ParameterString(p.ToString()).ToString());
		}

		[Fact]
		public void HashtableStringParsesAndPrints()
		{
			HashtableString h = HashtableString.Parse("font-size:12;color:red", ":", ";");
			Assert.Equal("12", h["FONT-SIZE"]);
			Assert.Equal("red", h["color"]);
			Assert.Equal("fallback", h["missing", "fallback"]);
			HashtableString again = HashtableString.Parse(h.ToString(":", ";"), ":", ";");
			Assert.Equal(2, again.Count);
			Assert.Equal("red", again["color"]);
		}

		[Fact]
		public void WebConfigurationMergesIntoTheFoldersWebConfig()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			WebConfigurationUtil util = new WebConfigurationUtil(folder);
			Assert.Null(util.GetApplicationSetting("key"));

			util.SetApplicationSetting("key", "one");
			util.SetApplicationSetting("key", "two");
			Assert.Equal("two", util.GetApplicationSetting("key"));

			XmlDocument fragment = new XmlDocument();
			fragment.LoadXml("<WebConfig><system.web><httpModules><add name='m' type='T' /></httpModules></system.web></WebConfig>");
			util.MergeXmlData(fragment.DocumentElement);
			util.MergeXmlData(fragment.DocumentElement);

			XmlDocument webConfig = new XmlDocument();
			webConfig.Load(Path.Combine(folder, "web.config"));
			Assert.Equal(1, webConfig.SelectNodes("/configuration/system.web/httpModules/add[@name='m']").Count);
			Assert.Equal("two", util.GetApplicationSetting("key"));
			Directory.Delete(folder, true);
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
			Assert.ThrowsAny<Exception>(() => loaded.Validate(LicenseRuntime.DefaultPublicKey));
			File.Delete(path);
		}
	}
}
