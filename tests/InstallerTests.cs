using System;
using System.Collections;
using System.Threading;
using Installation.Configuration;
using Se.AlteTec.Collections;
using Se.AlteTec.Data;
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
			Assert.NotNull(config.WebConfig.SelectSingleNode("system.web/httpModules/add[@type='EmailEncoder.Core.EmailEncoderModule, EmailEncoder']"));
		}

		[Fact]
		public void ValueListFallsBackToTheDefault()
		{
			ApplicationConfigurationValueList values = new ApplicationConfigurationValueList();
			values.Add(new ApplicationConfigurationValue("Title", "first"));
			values.Add(new ApplicationConfigurationValue("Title", "second"));
			values.Add(new ApplicationConfigurationValue("Empty", ""));
			Assert.Equal("first", values["Title", "default"]);
			Assert.Equal("", values["Empty", "default"]);
			Assert.Equal("default", values["title", "default"]);
			Assert.Null(values["Missing", null]);
		}

		[Fact]
		public void NameObjectItemsAreNamedByTheProperty()
		{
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
			worker.RunWorkerCompleted += delegate { done.Set(); };
			worker.RunWorkerAsync();
			Assert.True(done.WaitOne(10000));
			Assert.Equal(new[] { "Copy files OperationStarted False", "Copy files OperationDone True" }, received.ToArray());
		}
	}
}
