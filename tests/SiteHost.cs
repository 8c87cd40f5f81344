using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Tests
{
	/// <summary>
	/// Runs a copy of the site (EmailEncoder/src, with its bin) in ASP.NET in this process, so a
	/// test sends requests through the site's own web.config, modules, handlers and pages.
	/// </summary>
	public class SiteHost : MarshalByRefObject
	{
		public static string Root
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../EmailEncoder/src")); }
		}

		/// <summary>
		/// A copy of the site whose web.config has the given settings (a key that is not a name is
		/// text that the value replaces), plus the given files (path, content, ...).
		/// </summary>
		public static SiteHost Create(IDictionary<string, string> settings, params string[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), "ee-site-" + Guid.NewGuid().ToString("N"));
			Copy(Root, dir);
			File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(dir, "bin", "Tests.dll"));
			string config = File.ReadAllText(Path.Combine(dir, "web.config"));
			foreach (KeyValuePair<string, string> setting in settings)
				if (!System.Text.RegularExpressions.Regex.IsMatch(setting.Key, "^\\w+$"))
					config = config.Replace(setting.Key, setting.Value);
				else
					config = System.Text.RegularExpressions.Regex.Replace(config, "<add key=\"" + setting.Key + "\" value=\"[^\"]*\" />",
					"<add key=\"" + setting.Key + "\" value=\"" + setting.Value + "\" />");
			File.WriteAllText(Path.Combine(dir, "web.config"), config);
			for (int i = 0; i < files.Length; i += 2)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, files[i])));
				File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
			}
			return (SiteHost) ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", dir);
		}

		private static void Copy(string source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (string file in Directory.GetFiles(source))
				if (!file.EndsWith(".cs"))
					File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(source))
				Copy(dir, Path.Combine(target, Path.GetFileName(dir)));
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Sends a request; the answer is "status\nheaders\n\nbody". A post is sent when form is set,
		/// and headers are more request headers (name, value, ...).
		/// </summary>
		public string Request(string page, string query, string cookie, string form, params string[] headers)
		{
			StringWriter output = new StringWriter();
			Worker worker = new Worker(page, query, output, cookie, form, headers);
			HttpRuntime.ProcessRequest(worker);
			worker.Done.WaitOne(60000);
			return worker.Status + "\n" + worker.Headers + "\n" + output;
		}

		private class Worker : SimpleWorkerRequest
		{
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public int Status;
			public readonly StringBuilder Headers = new StringBuilder();
			private readonly string _page;
			private readonly string _cookie;
			private readonly byte[] _form;
			private readonly string[][] _headers;

			public Worker(string page, string query, TextWriter output, string cookie, string form, string[] headers) : base(page, query, output)
			{
				_page = page;
				_cookie = cookie;
				_form = form == null ? null : Encoding.UTF8.GetBytes(form);
				_headers = new string[headers.Length / 2][];
				for (int i = 0; i < _headers.Length; i++)
					_headers[i] = new[] { headers[2 * i], headers[2 * i + 1] };
			}

			public override string[][] GetUnknownRequestHeaders() { return _headers; }

			public override string GetUriPath() { return "/" + _page; }
			public override string GetFilePath() { return "/" + _page; }
			public override string GetPathInfo() { return ""; }
			public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), _page); }
			public override string GetHttpVerbName() { return _form == null ? "GET" : "POST"; }
			public override byte[] GetPreloadedEntityBody() { return _form; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }

			public override string GetKnownRequestHeader(int index)
			{
				if (index == HeaderCookie) return _cookie;
				if (_form != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
				if (_form != null && index == HeaderContentLength) return _form.Length.ToString();
				return base.GetKnownRequestHeader(index);
			}

			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
			public override void SendKnownResponseHeader(int index, string value) { Headers.Append(GetKnownResponseHeaderName(index) + ": " + value + "\n"); }
			public override void SendUnknownResponseHeader(string name, string value) { Headers.Append(name + ": " + value + "\n"); }
			public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
		}
	}
}

namespace Tests
{
	/// <summary>
	/// A visitor of a SiteHost site who keeps the session cookie and follows the site's own links.
	/// </summary>
	public class Visitor
	{
		private readonly SiteHost _site;
		private string _cookie;

		public Visitor(SiteHost site)
		{
			_site = site;
		}

		/// <summary>
		/// Requests a path such as "Default.aspx?a=b" (html entities allowed); post sends the fields
		/// ("name", "value", ...) together with the page's __VIEWSTATE.
		/// </summary>
		public string Request(string url, string page = null, params string[] post)
		{
			string[] parts = System.Web.HttpUtility.HtmlDecode(url).TrimStart('/').Split(new[] { '?' }, 2);
			string form = null;
			if (page != null)
			{
				StringBuilder fields = new StringBuilder("__VIEWSTATE=" + HttpUtility.UrlEncode(System.Text.RegularExpressions.Regex.Match(page, "name=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value));
				for (int i = 0; i < post.Length; i += 2)
					fields.Append("&" + HttpUtility.UrlEncode(post[i]) + "=" + HttpUtility.UrlEncode(post[i + 1]));
				form = fields.ToString();
			}
			string answer = _site.Request(parts[0], parts.Length > 1 ? parts[1] : "", _cookie, form);
			System.Text.RegularExpressions.Match cookie = System.Text.RegularExpressions.Regex.Match(answer, "Set-Cookie: ([^;\\n]*)");
			if (cookie.Success)
				_cookie = cookie.Groups[1].Value;
			return answer;
		}

		/// <summary>
		/// Posts the fields back to the protector page that form came from.
		/// </summary>
		public string Submit(string form, params string[] fields)
		{
			string query = System.Text.RegularExpressions.Regex.Match(form, "action=\"EmailProtector.aspx\\?([^\"]*)\"").Groups[1].Value;
			return Request("EmailEncoder/EmailProtector.aspx?" + query, form, fields);
		}

		/// <summary>
		/// Follows the n-th encoded link of Default.aspx to the protector page.
		/// </summary>
		public string FollowEncodedLink(int n)
		{
			string page = Request("Default.aspx");
			string href = System.Text.RegularExpressions.Regex.Matches(page, "href=\"(EmailEncoderEmbed.aspx[^\"]*)\"")[n].Groups[1].Value;
			string redirect = Request(href);
			return Request(System.Text.RegularExpressions.Regex.Match(redirect, "Location: (.*)\n").Groups[1].Value);
		}
	}
}
