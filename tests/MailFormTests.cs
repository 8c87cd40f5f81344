/*
 * Runs the mail-form protectors end to end against a real SMTP listener started per test, so mail
 * sent by the site can be counted as files. MailSite builds a site whose protector and settings
 * come from the test, Send scrapes the form's subject and posts it with the test's fields, and
 * MailServer collects what arrives. The captcha test also serves the site over HTTP on a free
 * port, so the site's verify call comes back to itself. Both MailServer and the HTTP listener hold
 * a port only while their using block is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using EmailEncoder.Core;
using Xunit;

namespace Tests
{
	public class MailFormTests
	{
		/// <summary>
		/// Debian's aiosmtpd on 127.0.0.1:2526, which writes each mail it receives into Folder/new.
		/// </summary>
		private class MailServer : IDisposable
		{
			/// <summary>
			/// A fresh folder per instance means Mails only ever sees mail received by this server,
			/// never mail left over from an earlier test.
			/// </summary>
			public readonly string Folder = Path.Combine(Path.GetTempPath(), "ee-mail-" + Guid.NewGuid().ToString("N"));
			private readonly System.Diagnostics.Process _process;

			public MailServer()
			{
				_process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
					"-m aiosmtpd -n -l 127.0.0.1:2526 -c aiosmtpd.handlers.Mailbox " + Folder) { UseShellExecute = false });
				// Polls at most 100 times with 100 ms pauses, so startup waits up to about ten
				// seconds; if the port never opens, construction still returns and the test fails
				// later on its own asserts.
				for (int i = 0; i < 100 && !Listening(); i++)
					Thread.Sleep(100);
			}

			private static bool Listening()
			{
				try
				{
					// A completed connect is the only proof of readiness; a refused connect raises
					// SocketException and means the listener is not up yet.
					new TcpClient("127.0.0.1", 2526).Close();
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
			}

			public string[] Mails
			{
				// Each file in the maildir's new folder is one received message, read whole as
				// text, so the array length is the number of mails delivered so far.
				get { return Array.ConvertAll(Directory.GetFiles(Path.Combine(Folder, "new")), File.ReadAllText); }
			}

			public void Dispose()
			{
				// Waiting for exit after the kill frees port 2526 before the next MailServer
				// starts, because every instance binds the same fixed port.
				_process.Kill();
				_process.WaitForExit();
			}
		}

		private static SiteHost MailSite(string protector, params string[] settings)
		{
			// The first pair turns a port attribute of 2525 into 2526, the port MailServer listens
			// on; the second chooses the protector class by name inside the EmailEncoder assembly.
			Dictionary<string, string> config = new Dictionary<string, string>
				{
					{ "port=\"2525\"", "port=\"2526\"" },
					{ "EmailProtectorType", "EmailEncoder.Core.EmailProtector." + protector + ", EmailEncoder" }
				};
			// Extra settings come as key, value pairs; an odd count makes settings[i + 1] throw,
			// and a repeated key keeps its last value.
			for (int i = 0; i < settings.Length; i += 2)
				config[settings[i]] = settings[i + 1];
			return SiteHost.Create(config);
		}

		private static string Send(Visitor visitor, string form, params string[] fields)
		{
			List<string> post = new List<string>(fields);
			// The subject is read back from the form's own value attribute, and the regex needs
			// value to appear before name in that input tag; the send button name makes the post
			// count as a send.
			post.AddRange(new[] { "ctl03$SubjectTextBox", Regex.Match(form, "value=\"([^\"]*)\"[^>]*name=\"ctl03\\$SubjectTextBox\"").Groups[1].Value, "ctl03$SendButton", "Send" });
			return visitor.Submit(form, post.ToArray());
		}

		[Fact]
		public void MailFormChecksItsFieldsBeforeItSends()
		{
			Visitor visitor = new Visitor(MailSite("MailFormMathProblemProtector", "SendMailFormCopy", "true"));
			string form = visitor.FollowEncodedLink(0);
			Assert.DoesNotContain("support@example.com", form);
			string answer = WebTests.Solve(form);
			using (MailServer server = new MailServer())
			{
				// Empty message and sender give two validation messages at once, showing every
				// field is checked before any mail goes out.
				string refused = Send(visitor, form, "ctl03$MessageTextBox", "", "ctl03$SenderEmailTextBox", "", "ctl03$validatorControl$MathTextBox", answer);
				Assert.Contains("<li>Please enter your message</li>", refused);
				Assert.Contains("<li>Please enter your email address</li>", refused);
				refused = Send(visitor, form, "ctl03$MessageTextBox", "Hi", "ctl03$SenderEmailTextBox", "not an address", "ctl03$validatorControl$MathTextBox", answer);
				Assert.Contains("<li>Please enter a valid sender</li>", refused);
				refused = Send(visitor, form, "ctl03$MessageTextBox", "Hi", "ctl03$SenderEmailTextBox", "visitor@example.org", "ctl03$validatorControl$MathTextBox", "-99");
				Assert.Contains("Math Problem validation failed!", refused);
				// Three refused posts, including the wrong math answer, must leave the maildir
				// empty.
				Assert.Empty(server.Mails);

				string sent = Send(visitor, form, "ctl03$MessageTextBox", "Hi", "ctl03$SenderEmailTextBox", "visitor@example.org", "ctl03$validatorControl$MathTextBox", answer);
				Assert.Contains("Your message was sent", sent);
				Assert.DoesNotContain("support@example.com", sent);
				string[] mails = server.Mails;
				// Two mails arrive for one send because SendMailFormCopy is on: one to the support
				// address, one copy addressed elsewhere.
				Assert.Equal(2, mails.Length);
				string mail = Array.Find(mails, m => m.Contains("To: support@example.com"));
				Assert.Contains("Subject: This email has passed an Unregistered version of EmailEncoder by Examplesoft", mail);
				Assert.Contains("visitor@example.org", mail);
				Assert.Contains(mails, m => m.Contains("To: no-reply@tempuri.org") && m.Contains("Subject: Copy of your message"));
			}
			// With no SMTP server, MailUtil reports that the mail was not sent.
			string failed = Send(visitor, form, "ctl03$MessageTextBox", "Hi", "ctl03$SenderEmailTextBox", "visitor@example.org", "ctl03$validatorControl$MathTextBox", answer);
			Assert.Contains("Sending your mail did not work", failed);
		}

		[Fact]
		public void CaptchaIsCheckedByTheVerifyStandIn()
		{
			// The port is chosen before the site is built, since the verify URL handed to the site
			// must already name it.
			int port = FreePort();
			SiteHost site = MailSite("MailFormCaptchaProtector", "CaptchaVerifyUrl", "http://127.0.0.1:" + port + "/RecaptchaVerify.axd");
			using (MailServer server = new MailServer())
			using (Serve(site, port))
			{
				// The wrong answer runs first, so the mail count reads 0 after it and 1 after the
				// right answer; in the other order the counts would be 1 and 1.
				foreach (bool right in new[] { false, true })
				{
					// A new visitor per round gets a new form and its own challenge, so the right
					// round is not affected by the wrong one.
					Visitor visitor = new Visitor(site);
					string form = visitor.FollowEncodedLink(0);
					string challenge = Regex.Match(form, "name=\"recaptcha_challenge_field\" value=\"(\\w+)\"").Groups[1].Value;
					// The right answer is the word the form itself shows next to the challenge;
					// the wrong round sends a fixed word instead.
					string word = right ? Regex.Match(form, "recaptcha_challenge_word\">(\\w+)<").Groups[1].Value : "wrong";
					// The dialog's script posts the captcha fields under the names Captcha.Validate reads.
					string answer = Send(visitor, form, "ctl03$MessageTextBox", "Hi", "ctl03$SenderEmailTextBox", "visitor@example.org",
						"recaptcha$challenge$field", challenge, "recaptcha$response$field", word);
					Assert.Contains(right ? "Your message was sent" : "CAPTCHA validation failed!", answer);
					Assert.Equal(right ? 1 : 0, server.Mails.Length);
				}
			}
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Binding port 0 lets the system assign a free port, which is read back and released
			// for the HTTP listener to take.
			int port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Serves the site's requests on 127.0.0.1:port, so the site can call its own verify endpoint.
		/// </summary>
		private static HttpListener Serve(SiteHost site, int port)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					// Stopping or disposing the listener makes a pending GetContext throw, and
					// either exception ends the thread.
					try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					string answer = site.Request(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), null, body);
					// site.Request returns a status and headers before a blank line; only the body
					// after the first "\n\n" is written back to the HTTP caller.
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer.Substring(answer.IndexOf("\n\n") + 2));
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			// The caller's using block disposes this listener, which ends the serving thread
			// through the exceptions above.
			return listener;
		}
	}
}
