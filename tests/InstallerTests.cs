/*
 * xUnit tests for the installer side of the library. They cover loading and saving the setup
 * configuration, merging its web.config fragment into a site, and reading and changing sites in
 * the IIS metabase. They also check configuration value lookups, named item lists, SQL Server
 * connection strings and the BackgroundWorker's messages. Some tests write to fresh temp folders
 * and to metabase.xml in the working directory. The metabase test needs exactly one site whose
 * comment is EmailEncoder test site.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Threading;
using Installation.Configuration;
using Se.AlteTec.Collections;
using Se.AlteTec.Data;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Installation;
using Se.AlteTec.Event;
using Se.AlteTec.Threading;
using Xunit;

namespace Tests
{
	public class InstallerTests
	{
		[Fact]
		public void ShippedSetupConfigLoads()
		{
			InstallationConfiguration config = InstallationConfiguration.LoadConfiguration("Files/setupconfig.xml");
			Assert.Equal("EmailEncoder Installation", config.Title);
			Assert.Equal("EmailEncoder", config.License_ProductName);
			Assert.True(config.InstallSettings_PromptForLicenseFile);
			Assert.False(config.InstallSettings_SelectCustomDatabase);
			Assert.Equal("configuration", config.WebConfig.Name);
			// The shipped fragment must register the EmailEncoder module under
			// system.web/httpModules, and the type string is matched exactly.
			Assert.NotNull(config.WebConfig.SelectSingleNode("system.web/httpModules/add[@type='EmailEncoder.Core.EmailEncoderModule, EmailEncoder']"));

			string saved = Path.GetTempFileName();
			config.SaveConfiguration(saved);
			Assert.Equal("EmailEncoder Installation", InstallationConfiguration.LoadConfiguration(saved).Title);
			// saved is an existing file, so a path that treats it as a folder must make
			// SaveConfiguration throw.
			Assert.ThrowsAny<Exception>(() => config.SaveConfiguration(Path.Combine(saved, "setupconfig.xml")));
		}

		[Fact]
		public void InstallStepMergesTheWebConfigFragmentOnce()
		{
			// A unique folder per run keeps concurrent or leftover runs from sharing a web.config.
			string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(site);
			File.WriteAllText(Path.Combine(site, "web.config"), "<configuration><system.web><compilation debug=\"false\" /></system.web></configuration>");
			XmlElement fragment = InstallationConfiguration.LoadConfiguration("Files/setupconfig.xml").WebConfig;
			new WebConfigurationUtil(site).MergeXmlData(fragment);
			// Merging twice checks that a repeated install adds nothing. The module's add element
			// and the existing compilation element each appear once, and configSections ends up as
			// the first child.
			new WebConfigurationUtil(site).MergeXmlData(fragment);

			XmlDocument webConfig = new XmlDocument();
			webConfig.Load(Path.Combine(site, "web.config"));
			Assert.Equal("configSections", webConfig.DocumentElement.FirstChild.Name);
			Assert.Equal(1, webConfig.SelectNodes("//httpModules/add").Count);
			Assert.Equal(1, webConfig.SelectNodes("//system.web/compilation").Count);
			Directory.Delete(site, true);
		}

		[Fact]
		public void MetabaseListsSitesAndCreatesFolders()
		{
			// Single throws when the test site is missing or appears more than once.
			IIsWebServer site = new IIsWebService("localhost").WebServers.Single(s => s.ServerComment == "EmailEncoder test site");
			Assert.Equal(8080, site.DefaultPort);
			Assert.Equal("/tmp/emailencoder-site", site.RootVirtualDir.PhysicalPath);
			Assert.Equal("", site.RootVirtualDir.VirtualPath);

			string name = "f" + Guid.NewGuid().ToString("N");
			Assert.False(site.WebFolderExists(name + "/sub"));
			IIsWebFolder folder = site.CreateWebFolder(name + "/sub", "/tmp/elsewhere");
			// The out-of-process mode is expected to show as AppIsolated 1 below.
			folder.CreateApplication(ApplicationRunningMode.OutOfProcess);
			Assert.True(site.WebFolderExists(name + "/sub"));
			Assert.Equal("/" + name + "/sub", folder.VirtualPath);
			Assert.Equal("/tmp/elsewhere", folder.PhysicalPath);
			Assert.Equal(1, folder.AppIsolated);

			XmlDocument metabase = new XmlDocument();
			metabase.Load("metabase.xml");
			// The new folder is written as an entry named after the first path segment, and the
			// physical path is stored on its sub entry.
			XmlNode written = metabase.SelectSingleNode("//entry[@name='" + name + "']");
			Assert.Equal("IIsWebDirectory", written.Attributes["class"].Value);
			Assert.Equal("/tmp/elsewhere", written.SelectSingleNode("entry[@name='sub']/property[@name='Path']").InnerText);

			ServerBinding binding = site.ServerBindings[0];
			// The port change must be seen by a fresh service read. The finally block puts the
			// original binding back even when the assertion fails.
			try
			{
				site.ServerBindings[0] = new ServerBinding(binding.IP, 8081, null);
				Assert.Equal(8081, new IIsWebService("localhost").WebServers.Single(s => s.ServerComment == "EmailEncoder test site").DefaultPort);
			}
			finally
			{
				site.ServerBindings[0] = binding;
			}
		}

		[Fact]
		public void ValueListFallsBackToTheDefault()
		{
			ApplicationConfigurationValueList values = new ApplicationConfigurationValueList();
			values.Add(new ApplicationConfigurationValue("Title", "first"));
			values.Add(new ApplicationConfigurationValue("Title", "second"));
			values.Add(new ApplicationConfigurationValue("Empty", ""));
			// Lookup returns the first value added for a name, keeps an empty value rather than
			// the default, and matches names case-sensitively, so title does not find Title.
			Assert.Equal("first", values["Title", "default"]);
			Assert.Equal("", values["Empty", "default"]);
			Assert.Equal("default", values["title", "default"]);
			Assert.Null(values["Missing", null]);
		}

		[Fact]
		public void NameObjectItemsAreNamedByTheProperty()
		{
			// Each item is named by the string form of the given property, Major here, and keeps
			// the object itself as Value.
			ArrayList items = NameObjectItem.CreateArrayList(new[] { new Version(1, 2), new Version(3, 4) }, "Major");
			Assert.Equal(2, items.Count);
			NameObjectItem second = (NameObjectItem) items[1];
			Assert.Equal("3", second.Name);
			Assert.Equal(new Version(3, 4), second.Value);
		}

		[Fact]
		public void ConnectionStringForBothAuthentications()
		{
			string sql = MicrosoftSqlServerUtil.CreateConnectionString("db1", "ee", "sa", "p;w", false);
			// A password containing a semicolon is quoted. With integrated security, user and
			// password are left out entirely.
			Assert.Equal("Data Source=db1;Initial Catalog=ee;User ID=sa;Password=\"p;w\"", sql);
			string windows = MicrosoftSqlServerUtil.CreateConnectionString("db1", "ee", @"CORP\joe", "ignored", true);
			Assert.Equal("Data Source=db1;Initial Catalog=ee;Integrated Security=True", windows);
		}

		[Fact]
		public void BackgroundWorkerSendsItsMessagesInOrder()
		{
			BackgroundWorker worker = new BackgroundWorker();
			ArrayList received = new ArrayList();
			ManualResetEvent done = new ManualResetEvent(false);
			worker.DoWork += delegate
			{
				BackgroundWorkerMessage message = new BackgroundWorkerMessage();
				message.Title = "Copy files";
				message.MessageType = MessageTypes.OperationStarted;
				// The same message object is changed after the first send. The expected strings
				// require each handler call to see the values as they were when sent.
				worker.SendMessage(message);
				message.MessageType = MessageTypes.OperationDone;
				message.Success = true;
				worker.SendMessage(message);
			};
			worker.Message += delegate(object sender, MessageEventArgs e)
			{
				BackgroundWorkerMessage message = (BackgroundWorkerMessage) e;
				received.Add(message.Title + " " + message.MessageType + " " + message.Success);
			};
			Exception error = null;
			worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) { error = e.Error; done.Set(); };
			worker.RunWorkerAsync();
			Assert.True(done.WaitOne(10000));
			Assert.Equal(new[] { "Copy files OperationStarted False", "Copy files OperationDone True" }, received.ToArray());
			Assert.Null(error);

			// A step that throws ends the work, and the completion tells why.
			BackgroundWorker failing = new BackgroundWorker();
			// An exception thrown in DoWork ends the run and is passed to RunWorkerCompleted as
			// Error.
			failing.DoWork += delegate { throw new IOException("disk full"); };
			failing.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) { error = e.Error; done.Set(); };
			done.Reset();
			failing.RunWorkerAsync();
			Assert.True(done.WaitOne(10000));
			Assert.Equal("disk full", error.Message);

			// A worker runs again as soon as it is free.
			for (int i = 0; i < 20; i++)
			{
				// Busy-waits until the previous run has released the worker, then starts it again;
				// twenty rounds check that it can be restarted repeatedly.
				while (failing.IsWorking)
				{
				}
				done.Reset();
				failing.RunWorkerAsync();
				Assert.True(done.WaitOne(10000));
			}
		}
	}
}
