/*
 * Runs a page-by-page setup wizard that installs a web extension into a local IIS site. At load it
 * reads setupconfig.xml, creates the configured installer classes and starts a background scan of
 * IIS sites. installPos is the shared page number: BeforeBackAndNextButtons shows the page for it,
 * AfterBackAndNextButtons validates and stores the page being left, and the Next and Back handlers
 * step between pages, skipping those the configuration turns off. On page 8, DoWork runs the
 * install on a BackgroundWorker, calling every installer class at fixed procedure steps around its
 * built-in stages. Progress and errors return as messages to WorkerMessage, and disposing the
 * worker puts the wizard in its closing state.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using Se.AlteTec;
using Se.AlteTec.Collections;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Event;
using Se.AlteTec.Data;
using Se.AlteTec.IO;
using Se.AlteTec.License;
using Se.AlteTec.Installation;
using Se.AlteTec.Threading;

namespace Installation
{
	/// <summary>
	/// The form is both the wizard window and the program entry point. Its private fields carry the
	/// user's choices from the page handlers on the UI thread to DoWork on the worker thread.
	/// </summary>
	public class Installation : System.Windows.Forms.Form
	{
		#region Form Designer members

		private System.Windows.Forms.GroupBox GroupBox1;
		private System.Windows.Forms.Button NextButton;
		private System.Windows.Forms.Button BackButton;
		private System.Windows.Forms.Button bu_cancel;

		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label InfoRow1;
		private System.Windows.Forms.Label InfoRow2;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.TextBox PasswordText;

		/// <summary>
		/// There are six page panels: IntroPanel, LicenseTextPanel, pa_selectWebServer,
		/// pa_selectLicenseFile, SQLServerPanel and ProgressPanel. BeforeBackAndNextButtons hides
		/// all of them, then moves one to (8,88) and shows it. GroupBox1 is the header shown above
		/// every page, and ShowInfo fills it.
		/// </summary>
		private System.Windows.Forms.Panel SQLServerPanel;
		private System.Windows.Forms.Panel IntroPanel;
		private System.Windows.Forms.Panel pa_selectWebServer;
		private System.Windows.Forms.Label Label6;
		private System.Windows.Forms.ComboBox DatabaseComboBox;
		private System.Windows.Forms.Label Label9;
		private System.Windows.Forms.Label Label11;
		private System.Windows.Forms.ComboBox EPiServerURLComboBox;
		private System.Windows.Forms.ComboBox EPiServerVirtualComboBox;
		private System.Windows.Forms.ListBox ProgressListBox;
		private System.Windows.Forms.Panel ProgressPanel;
		private System.Windows.Forms.Label HeadingLabel;
		private System.Windows.Forms.TextBox SQLServerTextBox;
		private System.Windows.Forms.ComboBox UsernameComboBox;
		private System.Windows.Forms.Panel LicenseTextPanel;
		private System.Windows.Forms.Label Label14;
		private System.Windows.Forms.GroupBox LoadingInfoGroupBox;
		private System.Windows.Forms.RichTextBox rtb_greetingMessage;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox PasswordText2;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Checked means Windows authentication and is the designer default. radioButton2, in the
		/// same group box, is the SQL login choice. UseWindowsAuthentication reads only this
		/// button.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label WindowsUsernameLabel;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Panel pa_selectLicenseFile;
		private System.Windows.Forms.Label la_licenseFile;
		private System.Windows.Forms.TextBox tb_licenseFile;
		private System.Windows.Forms.Button bu_browseForLicenseFile;
		private System.Windows.Forms.OpenFileDialog ofd_selectLicenseFile;
		private System.Windows.Forms.RichTextBox rtb_licenseMessage;

		/// <summary>
		/// Loaded in Installation_Load. Every page, every installer class and DoWork read their
		/// settings from this one instance, so the wizard exits if it cannot be loaded.
		/// </summary>
		private global::Installation.Configuration.InstallationConfiguration InstallationConfiguration;
		private System.Windows.Forms.RichTextBox rtb_licenseFileMessage;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Label ProgressLabel;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Public members

		/// <summary>
		/// Stays null until page 8 creates it. PerformInstallationProcedureSteps uses that null to
		/// skip cancellation checks, and the four installer-class event handlers forward their
		/// messages through it.
		/// </summary>
		public Se.AlteTec.Threading.BackgroundWorker BGWorker = null;

		#endregion

		#region private Members

		/// <summary>
		/// Backing field for WebService. It is only created on first use.
		/// </summary>
		private IIsWebService _webService = null;
		/// <summary>
		/// The current page, from 1 to 9: 1 welcome, 2 licence text, 3 web site and virtual folder,
		/// 4 never shown, 5 licence file, 6 SQL Server, 7 summary, 8 install, 9 done.
		/// </summary>
		private int installPos=1;
		private bool installComplete=false;
		/// <summary>
		/// The four SQL values are filled from an existing connection string when page 3 is left,
		/// and again from the SQL page when page 6 is left. DoWork writes them into web.config as
		/// the custom database connection string.
		/// </summary>
		private string selectedSQLServer="";
		private string selectedDatabase="";
		private string selectedSQLUsername="";
		private string selectedSQLPassword="";
		/// <summary>
		/// Both are set when page 3 is left. The folder is the site root unless a virtual folder
		/// was picked. DoWork uses the folder's PhysicalPath as the install target for every stage.
		/// </summary>
		private IIsWebServer selectedWebServer=null;
		private IIsWebFolder selectedWebFolder=null;
		/// <summary>
		/// Created for the selected folder when page 3 is left and handed to every installer class.
		/// The procedure steps and DoWork's web.config edits all write through this instance.
		/// </summary>
		private WebConfigurationUtil WebConfigurationUtil=null;
		/// <summary>
		/// Runs PopulateWebServers from Installation_Load. Page 3 polls IsAlive until it ends.
		/// </summary>
		private Thread th_fillIISCombobox=null;
		/// <summary>
		/// Installer instances in configuration order. Validation, site and folder filtering and
		/// every procedure step visit them in this order.
		/// </summary>
		private InstallationBaseClassList InstallationClasses=null;
		/// <summary>
		/// Written by PopulateWebServers, on the background thread or, after a failed binding, on
		/// the UI thread. It is then bound to the web site combo.
		/// </summary>
		private IIsWebServer[] _servers=null;
		/// <summary>
		/// Set to true once the install has ended or the user has confirmed Cancel.
		/// Installation_Closing then closes without asking again.
		/// </summary>
		private bool installationIsFinished=false;

		#endregion

		#region Private properties
		/// <summary>
		/// The local computer name. IIS is only queried on this machine.
		/// </summary>
		private string ServerName { get {return SystemInformation.ComputerName;} }

		/// <summary>
		/// Created on first use against the local machine name and then reused.
		/// </summary>
		private IIsWebService WebService
		{
			get 
			{
				if(_webService==null)
				{
					_webService = new IIsWebService(ServerName);
				}
				return _webService;
			}
		}

		/// <summary>
		/// For example, "CORP\jsmith". Used as the SQL login whenever Windows authentication is
		/// chosen.
		/// </summary>
		private string LoginName { get {return SystemInformation.UserDomainName + "\\" + SystemInformation.UserName;} }

		/// <summary>
		/// When true, every SQL call below passes LoginName instead of the typed username.
		/// </summary>
		private bool UseWindowsAuthentication { get {return radioButton1.Checked;} }


		#endregion
		#region Construction/Destruction

		public Installation()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Windows Forms controls and common dialogs such as the licence OpenFileDialog need a
		/// single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.Run(new Installation());
		}

		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(Installation));
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.InfoRow2 = new System.Windows.Forms.Label();
			this.InfoRow1 = new System.Windows.Forms.Label();
			this.HeadingLabel = new System.Windows.Forms.Label();
			this.NextButton = new System.Windows.Forms.Button();
			this.BackButton = new System.Windows.Forms.Button();
			this.bu_cancel = new System.Windows.Forms.Button();
			this.SQLServerPanel = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label16 = new System.Windows.Forms.Label();
			this.WindowsUsernameLabel = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label15 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.PasswordText2 = new System.Windows.Forms.TextBox();
			this.UsernameComboBox = new System.Windows.Forms.ComboBox();
			this.SQLServerTextBox = new System.Windows.Forms.TextBox();
			this.DatabaseComboBox = new System.Windows.Forms.ComboBox();
			this.Label6 = new System.Windows.Forms.Label();
			this.PasswordText = new System.Windows.Forms.TextBox();
			this.Label4 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.IntroPanel = new System.Windows.Forms.Panel();
			this.rtb_greetingMessage = new System.Windows.Forms.RichTextBox();
			this.pa_selectWebServer = new System.Windows.Forms.Panel();
			this.EPiServerVirtualComboBox = new System.Windows.Forms.ComboBox();
			this.EPiServerURLComboBox = new System.Windows.Forms.ComboBox();
			this.Label11 = new System.Windows.Forms.Label();
			this.Label9 = new System.Windows.Forms.Label();
			this.ProgressPanel = new System.Windows.Forms.Panel();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.ProgressListBox = new System.Windows.Forms.ListBox();
			this.LicenseTextPanel = new System.Windows.Forms.Panel();
			this.rtb_licenseMessage = new System.Windows.Forms.RichTextBox();
			this.LoadingInfoGroupBox = new System.Windows.Forms.GroupBox();
			this.Label14 = new System.Windows.Forms.Label();
			this.pa_selectLicenseFile = new System.Windows.Forms.Panel();
			this.rtb_licenseFileMessage = new System.Windows.Forms.RichTextBox();
			this.bu_browseForLicenseFile = new System.Windows.Forms.Button();
			this.tb_licenseFile = new System.Windows.Forms.TextBox();
			this.la_licenseFile = new System.Windows.Forms.Label();
			this.ofd_selectLicenseFile = new System.Windows.Forms.OpenFileDialog();
			this.GroupBox1.SuspendLayout();
			this.SQLServerPanel.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.IntroPanel.SuspendLayout();
			this.pa_selectWebServer.SuspendLayout();
			this.ProgressPanel.SuspendLayout();
			this.LicenseTextPanel.SuspendLayout();
			this.LoadingInfoGroupBox.SuspendLayout();
			this.pa_selectLicenseFile.SuspendLayout();
			this.SuspendLayout();
			// 
			// GroupBox1
			// 
			this.GroupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.GroupBox1.Controls.Add(this.pictureBox1);
			this.GroupBox1.Controls.Add(this.InfoRow2);
			this.GroupBox1.Controls.Add(this.InfoRow1);
			this.GroupBox1.Controls.Add(this.HeadingLabel);
			this.GroupBox1.Location = new System.Drawing.Point(0, -8);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(492, 88);
			this.GroupBox1.TabIndex = 1;
			this.GroupBox1.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(364, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(118, 40);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// InfoRow2
			// 
			this.InfoRow2.Location = new System.Drawing.Point(24, 56);
			this.InfoRow2.Name = "InfoRow2";
			this.InfoRow2.Size = new System.Drawing.Size(336, 16);
			this.InfoRow2.TabIndex = 2;
			this.InfoRow2.Text = "Choose an existing database or enter a name for a new database.";
			// 
			// InfoRow1
			// 
			this.InfoRow1.Location = new System.Drawing.Point(24, 40);
			this.InfoRow1.Name = "InfoRow1";
			this.InfoRow1.Size = new System.Drawing.Size(336, 16);
			this.InfoRow1.TabIndex = 1;
			this.InfoRow1.Text = "Select the SQL server where you want to store ImageVault.";
			// 
			// HeadingLabel
			// 
			this.HeadingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeadingLabel.Location = new System.Drawing.Point(8, 16);
			this.HeadingLabel.Name = "HeadingLabel";
			this.HeadingLabel.Size = new System.Drawing.Size(296, 16);
			this.HeadingLabel.TabIndex = 0;
			this.HeadingLabel.Text = "HeadingLabel";
			// 
			// NextButton
			// 
			this.NextButton.Location = new System.Drawing.Point(400, 304);
			this.NextButton.Name = "NextButton";
			this.NextButton.Size = new System.Drawing.Size(88, 24);
			this.NextButton.TabIndex = 7;
			this.NextButton.Text = "Next >";
			this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
			// 
			// BackButton
			// 
			this.BackButton.Location = new System.Drawing.Point(308, 304);
			this.BackButton.Name = "BackButton";
			this.BackButton.Size = new System.Drawing.Size(88, 24);
			this.BackButton.TabIndex = 8;
			this.BackButton.Text = "< Back";
			this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
			// 
			// bu_cancel
			// 
			this.bu_cancel.Location = new System.Drawing.Point(8, 304);
			this.bu_cancel.Name = "bu_cancel";
			this.bu_cancel.Size = new System.Drawing.Size(88, 24);
			this.bu_cancel.TabIndex = 9;
			this.bu_cancel.Text = "Cancel";
			this.bu_cancel.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// SQLServerPanel
			// 
			this.SQLServerPanel.Controls.Add(this.groupBox2);
			this.SQLServerPanel.Controls.Add(this.label12);
			this.SQLServerPanel.Controls.Add(this.PasswordText2);
			this.SQLServerPanel.Controls.Add(this.UsernameComboBox);
			this.SQLServerPanel.Controls.Add(this.SQLServerTextBox);
			this.SQLServerPanel.Controls.Add(this.DatabaseComboBox);
			this.SQLServerPanel.Controls.Add(this.Label6);
			this.SQLServerPanel.Controls.Add(this.PasswordText);
			this.SQLServerPanel.Controls.Add(this.Label4);
			this.SQLServerPanel.Controls.Add(this.Label3);
			this.SQLServerPanel.Controls.Add(this.Label2);
			this.SQLServerPanel.Location = new System.Drawing.Point(504, 240);
			this.SQLServerPanel.Name = "SQLServerPanel";
			this.SQLServerPanel.Size = new System.Drawing.Size(484, 208);
			this.SQLServerPanel.TabIndex = 5;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label16);
			this.groupBox2.Controls.Add(this.WindowsUsernameLabel);
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.radioButton1);
			this.groupBox2.Controls.Add(this.radioButton2);
			this.groupBox2.Controls.Add(this.label15);
			this.groupBox2.Location = new System.Drawing.Point(32, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(392, 64);
			this.groupBox2.TabIndex = 10;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Authentication during installation";
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(136, 40);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(100, 16);
			this.label16.TabIndex = 14;
			this.label16.Text = "(Entered below)";
			// 
			// WindowsUsernameLabel
			// 
			this.WindowsUsernameLabel.Location = new System.Drawing.Point(136, 16);
			this.WindowsUsernameLabel.Name = "WindowsUsernameLabel";
			this.WindowsUsernameLabel.Size = new System.Drawing.Size(248, 23);
			this.WindowsUsernameLabel.TabIndex = 13;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(16, 16);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(56, 16);
			this.label13.TabIndex = 12;
			this.label13.Text = "Windows:";
			// 
			// radioButton1
			// 
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(112, 16);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(16, 16);
			this.radioButton1.TabIndex = 11;
			this.radioButton1.TabStop = true;
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(112, 40);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(16, 16);
			this.radioButton2.TabIndex = 10;
			this.radioButton2.Text = "radioButton1";
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(40, 40);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(32, 16);
			this.label15.TabIndex = 12;
			this.label15.Text = "SQL:";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(32, 168);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(104, 16);
			this.label12.TabIndex = 8;
			this.label12.Text = "Confirm password:";
			// 
			// PasswordText2
			// 
			this.PasswordText2.Location = new System.Drawing.Point(144, 168);
			this.PasswordText2.Name = "PasswordText2";
			this.PasswordText2.PasswordChar = '*';
			this.PasswordText2.Size = new System.Drawing.Size(112, 20);
			this.PasswordText2.TabIndex = 7;
			this.PasswordText2.Text = "";
			// 
			// UsernameComboBox
			// 
			this.UsernameComboBox.Location = new System.Drawing.Point(144, 120);
			this.UsernameComboBox.Name = "UsernameComboBox";
			this.UsernameComboBox.Size = new System.Drawing.Size(280, 21);
			this.UsernameComboBox.TabIndex = 3;
			this.UsernameComboBox.Text = "sa";
			this.UsernameComboBox.DropDown += new System.EventHandler(this.UsernameComboBox_DropDown);
			// 
			// SQLServerTextBox
			// 
			this.SQLServerTextBox.Location = new System.Drawing.Point(144, 72);
			this.SQLServerTextBox.Name = "SQLServerTextBox";
			this.SQLServerTextBox.Size = new System.Drawing.Size(280, 20);
			this.SQLServerTextBox.TabIndex = 1;
			this.SQLServerTextBox.Text = "(local)";
			// 
			// DatabaseComboBox
			// 
			this.DatabaseComboBox.Location = new System.Drawing.Point(144, 96);
			this.DatabaseComboBox.Name = "DatabaseComboBox";
			this.DatabaseComboBox.Size = new System.Drawing.Size(280, 21);
			this.DatabaseComboBox.TabIndex = 2;
			this.DatabaseComboBox.Text = "ImageVaultNET";
			this.DatabaseComboBox.DropDown += new System.EventHandler(this.DatabaseComboBox_DropDown);
			// 
			// Label6
			// 
			this.Label6.Location = new System.Drawing.Point(32, 96);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(64, 16);
			this.Label6.TabIndex = 6;
			this.Label6.Text = "Database:";
			// 
			// PasswordText
			// 
			this.PasswordText.Location = new System.Drawing.Point(144, 144);
			this.PasswordText.Name = "PasswordText";
			this.PasswordText.PasswordChar = '*';
			this.PasswordText.Size = new System.Drawing.Size(112, 20);
			this.PasswordText.TabIndex = 4;
			this.PasswordText.Text = "";
			this.PasswordText.Leave += new System.EventHandler(this.PasswordText_Leave);
			// 
			// Label4
			// 
			this.Label4.Location = new System.Drawing.Point(32, 144);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(64, 16);
			this.Label4.TabIndex = 3;
			this.Label4.Text = "Password:";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(32, 120);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(64, 16);
			this.Label3.TabIndex = 2;
			this.Label3.Text = "Username:";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(32, 72);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(72, 16);
			this.Label2.TabIndex = 0;
			this.Label2.Text = "SQL server:";
			// 
			// IntroPanel
			// 
			this.IntroPanel.Controls.Add(this.rtb_greetingMessage);
			this.IntroPanel.Location = new System.Drawing.Point(8, 352);
			this.IntroPanel.Name = "IntroPanel";
			this.IntroPanel.Size = new System.Drawing.Size(484, 208);
			this.IntroPanel.TabIndex = 6;
			// 
			// rtb_greetingMessage
			// 
			this.rtb_greetingMessage.BackColor = System.Drawing.SystemColors.Control;
			this.rtb_greetingMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtb_greetingMessage.Cursor = System.Windows.Forms.Cursors.Default;
			this.rtb_greetingMessage.Location = new System.Drawing.Point(24, 24);
			this.rtb_greetingMessage.Name = "rtb_greetingMessage";
			this.rtb_greetingMessage.ReadOnly = true;
			this.rtb_greetingMessage.Size = new System.Drawing.Size(448, 168);
			this.rtb_greetingMessage.TabIndex = 4;
			this.rtb_greetingMessage.Text = "GreetingMessage";
			this.rtb_greetingMessage.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtb_greetingMessage_LinkClicked);
			this.rtb_greetingMessage.Enter += new System.EventHandler(this.rtb_greetingMessage_Enter);
			// 
			// pa_selectWebServer
			// 
			this.pa_selectWebServer.Controls.Add(this.EPiServerVirtualComboBox);
			this.pa_selectWebServer.Controls.Add(this.EPiServerURLComboBox);
			this.pa_selectWebServer.Controls.Add(this.Label11);
			this.pa_selectWebServer.Controls.Add(this.Label9);
			this.pa_selectWebServer.Location = new System.Drawing.Point(504, 456);
			this.pa_selectWebServer.Name = "pa_selectWebServer";
			this.pa_selectWebServer.Size = new System.Drawing.Size(484, 208);
			this.pa_selectWebServer.TabIndex = 7;
			// 
			// EPiServerVirtualComboBox
			// 
			this.EPiServerVirtualComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.EPiServerVirtualComboBox.Location = new System.Drawing.Point(160, 88);
			this.EPiServerVirtualComboBox.Name = "EPiServerVirtualComboBox";
			this.EPiServerVirtualComboBox.Size = new System.Drawing.Size(272, 21);
			this.EPiServerVirtualComboBox.TabIndex = 6;
			// 
			// EPiServerURLComboBox
			// 
			this.EPiServerURLComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.EPiServerURLComboBox.Location = new System.Drawing.Point(160, 64);
			this.EPiServerURLComboBox.Name = "EPiServerURLComboBox";
			this.EPiServerURLComboBox.Size = new System.Drawing.Size(272, 21);
			this.EPiServerURLComboBox.TabIndex = 5;
			this.EPiServerURLComboBox.SelectedIndexChanged += new System.EventHandler(this.EPiServerURLComboBox_SelectedIndexChanged);
			// 
			// Label11
			// 
			this.Label11.Location = new System.Drawing.Point(56, 88);
			this.Label11.Name = "Label11";
			this.Label11.Size = new System.Drawing.Size(104, 16);
			this.Label11.TabIndex = 6;
			this.Label11.Text = "Virtual Folder:";
			// 
			// Label9
			// 
			this.Label9.Location = new System.Drawing.Point(56, 64);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(96, 16);
			this.Label9.TabIndex = 4;
			this.Label9.Text = "Web Site:";
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Controls.Add(this.ProgressLabel);
			this.ProgressPanel.Controls.Add(this.ProgressBar);
			this.ProgressPanel.Controls.Add(this.ProgressListBox);
			this.ProgressPanel.Location = new System.Drawing.Point(504, 672);
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(484, 208);
			this.ProgressPanel.TabIndex = 8;
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.Location = new System.Drawing.Point(8, 152);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(464, 23);
			this.ProgressLabel.TabIndex = 2;
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(8, 184);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(464, 16);
			this.ProgressBar.TabIndex = 1;
			// 
			// ProgressListBox
			// 
			this.ProgressListBox.Enabled = false;
			this.ProgressListBox.HorizontalScrollbar = true;
			this.ProgressListBox.Location = new System.Drawing.Point(8, 8);
			this.ProgressListBox.Name = "ProgressListBox";
			this.ProgressListBox.Size = new System.Drawing.Size(468, 134);
			this.ProgressListBox.TabIndex = 0;
			// 
			// LicenseTextPanel
			// 
			this.LicenseTextPanel.Controls.Add(this.rtb_licenseMessage);
			this.LicenseTextPanel.Location = new System.Drawing.Point(8, 576);
			this.LicenseTextPanel.Name = "LicenseTextPanel";
			this.LicenseTextPanel.Size = new System.Drawing.Size(484, 208);
			this.LicenseTextPanel.TabIndex = 11;
			// 
			// rtb_licenseMessage
			// 
			this.rtb_licenseMessage.Location = new System.Drawing.Point(8, 8);
			this.rtb_licenseMessage.Name = "rtb_licenseMessage";
			this.rtb_licenseMessage.ReadOnly = true;
			this.rtb_licenseMessage.Size = new System.Drawing.Size(472, 192);
			this.rtb_licenseMessage.TabIndex = 13;
			this.rtb_licenseMessage.Text = "LICENSVILLKOR FÖR IMAGEVAULT, EPiSERVER 4.0x PROFESSIONAL™ VERSIONENVIKTIGT. LÄS" +
				" IGENOM DE ALLMÄNNA VILLKOREN FÖR LICENSAVTALET NEDAN INNAN DU INSTALLERAR OCH A" +
				"NVÄNDER PROGRAMMET. GENOM ATT DU INSTALLERAR, FRAMSTÄLLER EXEMPLAR AV, LADDAR NED" +
				", HAR TILLGÅNG TILL ELLER PÅ ANNAT SÄTT ANVÄNDER PROGRAMVARAN, ACCEPTERAR DU NEDAN" +
				"STÅENDE LICENSVILLKOR OCH DETTA LICENSAVTAL BLIR DÄRIGENOM BINDANDE. OM DU INTE ACC" +
				"EPTERAR NÅGOT VILLKOR RETURNERAR DU PROGRAMMET TILL DET FÖRETAG DÄR DU FICK DET MOT" +
				" FULL ERSÄTTNING FÖR LICENSAVGIFTEN OCH ÅTERGÅNG AV KÖPET.Detta slutanvändaravtal (" +
				"\"Avtalet\") är ett bindande avtal mellan slutanvändaren (\"Licenstagaren\") och " +
				"Beldavia Welnotra AB (\"Ägaren\"). Avtalet reglerar installation och bruk av mjukvara " +
				"identifierad ovan och inkluderar därmed programvara och eventuellt tillhörande me" +
				"dier, skriftligt material och \"online-\" eller elektronisk dokumentation (\"Program" +
				"varan\"). Programvaran omfattar även eventuella uppdateringar och tillägg till den" +
				" ursprungliga Programvaran som tillhandahållits av Ägaren.Programvaran kan anpassa" +
				"s och vidareutvecklas. Sådan vidareutveckling skall bara göras av en av Ägaren au" +
				"ktoriserad utvecklare. Sådan utvecklare benämns i detta avtal \"Licensgivare\". Vida" +
				"reutveckling och anpassning som tillhandahålls tillsammans med eller i anslutning " +
				"till Programvaran skall regleras i särskilt avtal.Licenstagarens rättigheter och s" +
				"kyldigheter specificeras nedan och omfattar endast installation och användning av " +
				"Programvaran enligt detta Avtal. Programvaran säljs inte, den licensieras. Ägandera" +
				"tten och samtliga ej uttryckligen upplåtna rättigheter till Programvaran kvarstår " +
				"hos Ägaren. Programvaran skyddas av upphovsrättslagstiftning och internationella up" +
				"phovsrättskonventioner samt andra immaterialrättsliga lagar och konventioner\n\n1.LIC" +
				"ENSENS OMFATTNING \n\nDenna licens ger Licenstagaren rätt att - installera, använda, " +
				"ha tillgång till, visa, köra eller på annat sätt interaktivt arbeta med ett exempl" +
				"ar av Programvaran, på en enskild dator, nätverksserver eller arbetsstation.För de" +
				"t fall att Programvaran tillhandahållits utan att vara fixerad till ett media, får" +
				" Licenstagaren skapa en säkerhetskopia för arkiveringsändamål. Ägaren förbehåller s" +
				"ig samtliga rättigheter som inte uttryckligen beviljas.Programvaran kan anpassas o" +
				"ch vidareutvecklas av en av Ägaren auktoriseradutvecklare. Sådan utvecklare benämns" +
				" i detta avtal \"Licensgivare\". Ansvar och rättigheter vid vidareutveckling och anp" +
				"assning av Programvaran skall regleras i särskilt avtal mellan Licenstagare och Lic" +
				"ensgivare. I händelse av att sådant avtal ej träffats eller kommit till stånd, gäll" +
				"er att Licenstagaren endast har rätt att installera och använda en sådan utveckling" +
				" i enlighet med detta avtal.2.KORT BESKRIVNING AV RÄTTIGHETER + BEGRÄNSNINGAR- Licen" +
				"stagaren får ej hyra ut, leasa ut, låna ut, distribuera, återförsälja, vidareförsä" +
				"lja eller annars tillhandahålla Programvaran till annan mot eller utan ersättning a" +
				"nnat än som en del av en fullständig överlåtelse av Programvaran.- Licenstagaren h" +
				"ar inte, förutom vad som är uttryckligen tillåtet enligt lag, rätt att förändra, de" +
				"kompilera eller på annat sätt utnyttja koden till Programvaran. Den första Licenst" +
				"agaren av Programvaran har rätt att endast en gång göra en permanent överlåtelse av" +
				" detta Avtal och denna Programvara direkt till en slutanvändare. Denna överlåtelse" +
				" måste innehålla hela Programvaran (inklusive samtliga komponenter, media och skri" +
				"ftligt material, eventuella uppgraderingar) och köparen måste uttryckligen och skri" +
				"ftligen acceptera detta Avtal. Programvaran kan innehålla teknologi som gör det möj" +
				"ligt att dela applikationer mellan två eller fler datorer, även om applikationen e" +
				"ndast är installerad på en av datorerna. Licenstagaren har rätt att använda denna " +
				"teknologi, i enlighet med licens, tillsammans med Ägarens och Microsofts applikatio" +
				"nsprodukter för flerpartskonferenser. 3.UPPSÄGNINGDetta Avtal gäller tills det att " +
				"det sägs upp. Licenstagaren kan säga upp Avtalet när som helst. Avtalet upphör auto" +
				"matiskt att gälla, utan underrättelse, om Licenstagaren bryter mot något av villko" +
				"ren i detta Avtal. I båda fall måste Licenstagaren förstöra samtliga exemplar av P" +
				"rogramvaran och samtliga dess komponenter. 4.UPPHOVSRÄTT & IMMATERIALRÄTTÄgande-, va" +
				"rumärkes- och upphovsrättigheter till Programvaran  (inklusive, men utan begränsnin" +
				"g till, avbilder, animationer, text och tillbehörsprogram (\"applets\") som inarbetat" +
				"s i Programvaran), medföljande skriftligt material och eventuella exemplar av  Pro" +
				"gramvaran, tillkommer Ägaren. Äganderätten och immaterialrättigheterna till det inn" +
				"ehåll som Licenstagaren kan få tillgång till genom användning av Programvaran, till" +
				"kommer respektive ägare av innehållet och kan vara skyddat av upphovsrättslig lagst" +
				"iftning eller andra immaterialrättsliga lagar och konventioner. Detta Avtal beviljar" +
				" Licenstagaren inte några rättigheter att använda sådant innehåll.5.ANMÄRKNING OM S" +
				"ÄKERHETVid användning av Internet bör Licenstagaren särskilt uppmärksamma säkerhetsa" +
				"spekterna. Säkerhetshål kan finnas eller upptäckas i standardprogram. Detta är särsk" +
				"ilt vanligt i marknadsdominerande applikationer och plattformar. Ägaren och Licensg" +
				"ivaren uppmanar därför Licenstagaren att noga följa upp och bevaka utvecklingen på o" +
				"mrådet, för att kunna förebygga och säkerställa säkerheten vid användning av Program" +
				"varan.Små fel eller misstag vid konfigurering och/eller installation kan förorsaka " +
				"eller resultera i säkerhetsproblem.INTE UNDER NÅGRA OMSTÄNDIGHETER, INKLUSIVE OAKTS" +
				"AMHET, SKALL ÄGARE ELLER LICENSGIVARE ANSES ERSÄTTNINGSSKYLDIGA FÖR DIREKTA ELLER I" +
				"NDIREKTA SKADOR SOM FÖLJER FRÅN ANVÄNDANDE ELLER OFÖRMÅGA ATT KUNNA ANVÄNDA PROGRAMV" +
				"ARAN. DETTA GÄLLER ÄVEN OM ÄGAREN ELLER LICENSGIVAREN SKULLE HA INFORMERATS OM MÖJL" +
				"IGHETEN TILL SÅDANA SAMBAND. Denna fördelning av risken reflekteras i priset för li" +
				"censen. Inte i något fall ska ersättning kunna överstiga kostnaden för Programvaran" +
				".6.BEGRÄNSAD GARANTI Licenstagaren åtar sig att innan installation och användning a" +
				"v Programvaran genomföra kontroll av funktionalitet, prestanda och kvalitet. Fel oc" +
				"h brister kan inte uteslutas i Programvaran, och Licenstagaren är införstådd med a" +
				"tt all installationoch användning  sker på Licenstagarens risk. ÄGARE OCH LICENSGIV" +
				"ARE ÅTAR SIG INGA DIREKTA ELLER INDIREKTA GARANTIÅTAGANDEN BETRÄFFANDE SÄLJBARHET ELL" +
				"ER LÄMPLIGHET FÖR SÄRSKILDA ÄNDAMÅL. SKULLE PROGRAMVARAN VISA SIG HA DEFEKTER MÅSTE L" +
				"ICENSTAGAREN STÅ FÖR HELA KOSTNADEN FÖR NÖDVÄNDIG SERVICE, REPARATION OCH  KORRIGERI" +
				"NG. ÄGARE, LICENSGIVARE, DISTRIBUTÖR OCH ÅTERFÖRSÄLJARE GARANTERAR DÄRMED INTE ATT P" +
				"ROGRAMVARAN KOMMER ATT SVARA UPP MOT LICENSTAGARENS ÖNSKEMÅL, ELLER ATT DET KOMMER A" +
				"TTFUNGERA UTAN AVBROTT, SÄKERT ELLER FELFRITT ELLER ATT BRISTER KOMMERATT KORRIGERAS" +
				".Förtydligande: EPiServer installeras tillsammans med programvaror från Microsoft. " +
				"ElektroPosts begränsade garanti motsvarar därför de garantier Microsoft har för sin" +
				"a programvaror.7.BEGRÄNSAD SKADESTÅNDSSKYLDIGHETINTE UNDER NÅGRA OMSTÄNDIGHETER SKALL" +
				" ÄGARE, LICENSGIVARE ELLER LEVERANTÖR BLI ELLER ANSES ERSÄTTNINGSSKYLDIGA FÖR SKADO" +
				"R, INKLUSIVE DIREKTA OCH INDIREKTA UTGIFTER, FÖRLORAD INTÄKT, KAPITALFÖRLUST ELLER " +
				"ANDRA SKADOR SOM HAR UPPSTÅTT VID ANVÄNDNING AV ELLER OFÖRMÅGA ATT ANVÄNDA PROGRAMVAR" +
				"AN. Denna allokering av risk reflekteras i priset för licensen att använda Progra" +
				"mvaran. Inte i något fall skall ersättningen kunna överstiga kostnaden för denna l" +
				"icens.8.SUPPORTIngen support, uppgraderingar eller uppdateringar tillhandahålls und" +
				"er detta avtal. Support av Programvaran tillhandahålls inte av Ägaren, eller bolag " +
				"ingående eller relaterade till Ägaren. Licenstagaren hänvisas till dokumentation oc" +
				"h till Licensgivarens support.9.LAGVAL + TVISTELÖSNINGTvist avseende giltighet, tol" +
				"kning, tillämplighet eller tillämpning av detta avtal samt därur härflytande rättsf" +
				"örhållanden skall slutligt avgöras enligt förenklat skiljeförfarande. Skiljeförfaran" +
				"det skall äga rum i Sverige. Vid tolkning av detta avtal skall svensk lag tillämpas" +
				". 10.ÖVRIGTDetta Avtal konstituerar hela avtalet och alla överenskommelser mellan p" +
				"arterna samt ersätter alla tidigare förhandlingar, åtaganden och skrivelser i anslu" +
				"tning därtill.Ändringar eller tillägg till detta avtal skall för att vara gällande m" +
				"ellan parterna ske i skriftlig form.Om Licenstagaren har frågor om detta Avtal eller" +
				" i övrigt önskar kontakt med Ägaren ombeds denne kontakta Beldavia Welnotra AB/ Exempel" +
				"gatan 1/ 000 00 Exempelstad/ Sweden, phone +46 (0)000 00 00 00, fax +46 (0)000 00" +
				" 00 01, mailto:support@vendor.example.";
			this.rtb_licenseMessage.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtb_greetingMessage_LinkClicked);
			// 
			// LoadingInfoGroupBox
			// 
			this.LoadingInfoGroupBox.Controls.Add(this.Label14);
			this.LoadingInfoGroupBox.Location = new System.Drawing.Point(146, 152);
			this.LoadingInfoGroupBox.Name = "LoadingInfoGroupBox";
			this.LoadingInfoGroupBox.Size = new System.Drawing.Size(208, 64);
			this.LoadingInfoGroupBox.TabIndex = 12;
			this.LoadingInfoGroupBox.TabStop = false;
			this.LoadingInfoGroupBox.Visible = false;
			// 
			// Label14
			// 
			this.Label14.Location = new System.Drawing.Point(24, 24);
			this.Label14.Name = "Label14";
			this.Label14.Size = new System.Drawing.Size(160, 24);
			this.Label14.TabIndex = 1;
			this.Label14.Text = "Loading, please wait...";
			this.Label14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pa_selectLicenseFile
			// 
			this.pa_selectLicenseFile.Controls.Add(this.rtb_licenseFileMessage);
			this.pa_selectLicenseFile.Controls.Add(this.bu_browseForLicenseFile);
			this.pa_selectLicenseFile.Controls.Add(this.tb_licenseFile);
			this.pa_selectLicenseFile.Controls.Add(this.la_licenseFile);
			this.pa_selectLicenseFile.Location = new System.Drawing.Point(504, 888);
			this.pa_selectLicenseFile.Name = "pa_selectLicenseFile";
			this.pa_selectLicenseFile.Size = new System.Drawing.Size(484, 208);
			this.pa_selectLicenseFile.TabIndex = 13;
			// 
			// rtb_licenseFileMessage
			// 
			this.rtb_licenseFileMessage.BackColor = System.Drawing.SystemColors.Control;
			this.rtb_licenseFileMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtb_licenseFileMessage.Cursor = System.Windows.Forms.Cursors.Default;
			this.rtb_licenseFileMessage.Location = new System.Drawing.Point(24, 96);
			this.rtb_licenseFileMessage.Name = "rtb_licenseFileMessage";
			this.rtb_licenseFileMessage.ReadOnly = true;
			this.rtb_licenseFileMessage.Size = new System.Drawing.Size(448, 88);
			this.rtb_licenseFileMessage.TabIndex = 7;
			this.rtb_licenseFileMessage.Text = "LicenseFileMessage";
			this.rtb_licenseFileMessage.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtb_greetingMessage_LinkClicked);
			this.rtb_licenseFileMessage.Enter += new System.EventHandler(this.rtb_greetingMessage_Enter);
			// 
			// bu_browseForLicenseFile
			// 
			this.bu_browseForLicenseFile.Location = new System.Drawing.Point(376, 56);
			this.bu_browseForLicenseFile.Name = "bu_browseForLicenseFile";
			this.bu_browseForLicenseFile.Size = new System.Drawing.Size(72, 23);
			this.bu_browseForLicenseFile.TabIndex = 6;
			this.bu_browseForLicenseFile.Text = "Browse...";
			this.bu_browseForLicenseFile.Click += new System.EventHandler(this.bu_browseForLicenseFile_Click);
			// 
			// tb_licenseFile
			// 
			this.tb_licenseFile.Location = new System.Drawing.Point(144, 56);
			this.tb_licenseFile.Name = "tb_licenseFile";
			this.tb_licenseFile.Size = new System.Drawing.Size(224, 20);
			this.tb_licenseFile.TabIndex = 5;
			this.tb_licenseFile.Text = "";
			// 
			// la_licenseFile
			// 
			this.la_licenseFile.Location = new System.Drawing.Point(56, 56);
			this.la_licenseFile.Name = "la_licenseFile";
			this.la_licenseFile.Size = new System.Drawing.Size(80, 16);
			this.la_licenseFile.TabIndex = 4;
			this.la_licenseFile.Text = "License file:";
			// 
			// ofd_selectLicenseFile
			// 
			this.ofd_selectLicenseFile.DefaultExt = "config";
			this.ofd_selectLicenseFile.FileName = "beldaviaLicense.config";
			this.ofd_selectLicenseFile.Filter = "License file|*License.config";
			this.ofd_selectLicenseFile.Title = "Select license file";
			// 
			// Installation
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScale = false; // the base size (5, 13) is the Windows font's; Mono's font would scale the pages past the form
			this.ClientSize = new System.Drawing.Size(1000, 1009);
			this.Controls.Add(this.pa_selectLicenseFile);
			this.Controls.Add(this.GroupBox1);
			this.Controls.Add(this.LoadingInfoGroupBox);
			this.Controls.Add(this.LicenseTextPanel);
			this.Controls.Add(this.ProgressPanel);
			this.Controls.Add(this.pa_selectWebServer);
			this.Controls.Add(this.IntroPanel);
			this.Controls.Add(this.SQLServerPanel);
			this.Controls.Add(this.bu_cancel);
			this.Controls.Add(this.BackButton);
			this.Controls.Add(this.NextButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Installation";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EPiServer extension installer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Installation_Closing);
			this.Load += new System.EventHandler(this.Installation_Load);
			this.Closed += new System.EventHandler(this.Installation_Closed);
			this.GroupBox1.ResumeLayout(false);
			this.SQLServerPanel.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.IntroPanel.ResumeLayout(false);
			this.pa_selectWebServer.ResumeLayout(false);
			this.ProgressPanel.ResumeLayout(false);
			this.LicenseTextPanel.ResumeLayout(false);
			this.LoadingInfoGroupBox.ResumeLayout(false);
			this.pa_selectLicenseFile.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Gui functions

		/// <summary>
		/// Shows the page for installPos. It hides every page, sets the wait cursor, sets up Back
		/// and Next, then runs that page's setup. Every page except 8 ends by restoring the arrow
		/// cursor. It is called after installPos changes, from Load, Next and Back.
		/// </summary>
		private void BeforeBackAndNextButtons()
		{

			IntroPanel.Visible = false;
			SQLServerPanel.Visible = false;
			pa_selectWebServer.Visible = false;
			ProgressPanel.Visible = false;
			LicenseTextPanel.Visible = false;
			pa_selectLicenseFile.Visible = false;

			Cursor = Cursors.WaitCursor;


			// Back is disabled on the first page and once the install is complete.
			if(installPos==1 || installComplete) BackButton.Enabled = false;
			else BackButton.Enabled = true;
			
			//last panel:
			if(installPos>=7) NextButton.Text = "Finish";
			else NextButton.Text = "Next >";

			if(installPos==1) //welcome panel
			{
				IntroPanel.Left = 8;
				IntroPanel.Top = 88;
				IntroPanel.Visible = true;

				ShowInfo(InstallationConfiguration.InstallProcedure_Welcome_TitleRow_1, "", "");

				NextButton.Focus();
			}
			else if(installPos==2)
			{
				ShowInfo("Read License agreement", "", "");

				LicenseTextPanel.Left = 8;
				LicenseTextPanel.Top= 88;
				LicenseTextPanel.Visible = true;

				NextButton.Focus();


			}
			else if(installPos==3) //Choose IIS
			{
				pa_selectWebServer.Left = 8;
				pa_selectWebServer.Top= 88;
				pa_selectWebServer.Visible = true;

				// The combos are hidden and the loading box is shown. Refresh paints the box at
				// once, because the loop below blocks the UI thread and nothing else is painted
				// until it ends.
				EPiServerURLComboBox.Visible = false;
				EPiServerVirtualComboBox.Visible = false;
				LoadingInfoGroupBox.Visible = true;
				LoadingInfoGroupBox.Refresh();

				ShowInfo(InstallationConfiguration.InstallProcedure_SelectWebServer_TitleRow_1, InstallationConfiguration.InstallProcedure_SelectWebServer_TitleRow_2, "");

				// Blocks until the thread started in Installation_Load has finished, so _servers
				// is complete before it is bound to the combo box.
				while(th_fillIISCombobox!=null && th_fillIISCombobox.IsAlive) 
				{
					Thread.Sleep(100);
				}

				// An empty or null list still goes on to be bound. The page then has nothing to
				// pick, and leaving it fails the site check in AfterBackAndNextButtons.
				if(_servers == null || _servers.Length==0)
				{
					MessageBox.Show("No suitable WebServers where found on the system. Please check documentation for minimum requirements.", "No suitable webservers found");
				}


				// DisplayMember is set before DataSource, so each site is listed by its
				// ServerComment.
				EPiServerURLComboBox.DisplayMember = "ServerComment";
				
				try
				{
					// Binding a non-empty list selects its first site. That raises
					// SelectedIndexChanged, which fills the virtual folder combo for that site.
					EPiServerURLComboBox.DataSource = _servers;
					LoadingInfoGroupBox.Visible = false;
					EPiServerURLComboBox.Visible = true;
					EPiServerVirtualComboBox.Visible = true;
				}
				catch
				{
					// If binding the background result fails, the server list is filtered again on
					// this thread and the binding is retried.
					LoadingInfoGroupBox.Visible = true;
					EPiServerURLComboBox.Visible = false;
					EPiServerVirtualComboBox.Visible = false;
					PopulateWebServers();
					EPiServerURLComboBox.DataSource = _servers;
					LoadingInfoGroupBox.Visible = false;
					EPiServerURLComboBox.Visible = true;
					EPiServerVirtualComboBox.Visible = true;
				}

				EPiServerURLComboBox.Focus();
			}
			else if(installPos==4) ;
			else if(installPos==5) //select license file
			{
				pa_selectLicenseFile.Left = 8;
				pa_selectLicenseFile.Top = 88;
				pa_selectLicenseFile.Visible = true;
				ShowInfo("Select your license file", "You can skip this step if you already have installed a valid license.", "");
				tb_licenseFile.Focus();
			}
			else if(installPos==6) //SQLServer
			{
				SQLServerPanel.Left = 8;
				SQLServerPanel.Top = 88;
				SQLServerPanel.Visible = true;
				ShowInfo("SQL server", InstallationConfiguration.InstallProcedure_EnterSQLServer_TitleRow_2, "Choose an existing database or enter a name for a new database.");
				SQLServerTextBox.Visible = false;
				DatabaseComboBox.Visible = false;
				UsernameComboBox.Visible = false;
				PasswordText.Visible = false;
				LoadingInfoGroupBox.Visible = true;
				LoadingInfoGroupBox.Refresh();
				LoadingInfoGroupBox.Visible = false;
				SQLServerTextBox.Visible = true;
				DatabaseComboBox.Visible = true;
				UsernameComboBox.Visible = true;
				PasswordText.Visible = true;

				// Shows which Windows account will be used as the SQL login when Windows
				// authentication is chosen.
				WindowsUsernameLabel.Text = LoginName;
				
				SQLServerTextBox.SelectAll();
				SQLServerTextBox.Focus();
			}
			else if(installPos==7) //Prepare installation
			{
				ProgressPanel.Left = 8;
				ProgressPanel.Top = 88;
				ProgressPanel.Visible = true;

				// The summary is rebuilt each time page 7 is shown, so going Back and changing a
				// choice updates it.
				ProgressListBox.Items.Clear();

				ProgressListBox.Items.Add("Selected web server: " + selectedWebServer.ServerComment);

				// Reference comparison: only a folder other than the site root is listed.
				if(selectedWebFolder!=selectedWebServer.RootVirtualDir)
				{
					ProgressListBox.Items.Add("Selected web folder: " + selectedWebFolder.Name);
				}
				
				if(InstallationConfiguration.InstallSettings_PromptForLicenseFile)
				{
					if(tb_licenseFile.Text.Length>0)
					{
						ProgressListBox.Items.Add("License file: " + tb_licenseFile.Text);
						ProgressListBox.Items.Add("");
					}
				}

				if(InstallationConfiguration.InstallSettings_SelectCustomDatabase)
				{
					ProgressListBox.Items.Add("SQL Server: " +SQLServerTextBox.Text);
					ProgressListBox.Items.Add("Database: " + DatabaseComboBox.Text);
					ProgressListBox.Items.Add("Username: " + UsernameComboBox.Text);
					// The password itself is never listed.
					ProgressListBox.Items.Add("Password: **********");
					ProgressListBox.Items.Add("");
				}

				ProgressListBox.Items.Add("Installation folder: " + selectedWebFolder.PhysicalPath);

				ShowInfo("Ready to install", InstallationConfiguration.InstallProcedure_ReadyToInstall_TitleRow_2, "");

				NextButton.Focus();
			}
			else if(installPos==8) //Install and show progress
			{
				ProgressPanel.Left = 8;
				ProgressPanel.Top = 88;
				ProgressPanel.Visible = true;
				
				ShowInfo("Progress", "", "");

				// Back and Cancel are hidden during the install, so the wizard cannot be left
				// until the worker is disposed.
				NextButton.Enabled = false;
				BackButton.Visible = false;
				bu_cancel.Visible = false;

				ProgressListBox.Items.Clear();

				//setup for Installation
				BGWorker = new BackgroundWorker();
				// Progress reaches the form through Message events handled by WorkerMessage. The
				// ProgressChanged handler does nothing.
				BGWorker.WorkerReportsProgress=true;
				BGWorker.DoWork += new DoWorkEventHandler(DoWork);
				BGWorker.Message += new MessageEventHandler(this.WorkerMessage);
				BGWorker.ProgressChanged += new ProgressChangedEventHandler(this.WorkerProgressChanged);
				BGWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WorkerCompleted);
				// Questions raised during the install are shown by BGWorker_Question, with this
				// form as owner.
				BGWorker.Question += new QuestionHandler(BGWorker_Question);
				
				BGWorker.Disposed += new EventHandler(BGWorker_Disposed);
				
				BGWorker.RunWorkerAsync();
				// Leaves the wait cursor set on purpose. WorkerCompleted restores it when the
				// background install ends.
				return;
			}
			else if(installPos==9)//Done
			{
				this.Close();
			}

			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Validates and stores the page being left. NextButton_Click only advances when this
		/// returns true. A failed check returns false and keeps the user on the page.
		/// ErrorMessageException shows its own box, and any other exception is wrapped into one.
		/// Every exit resets the cursor to Default.
		/// </summary>
		private bool AfterBackAndNextButtons()
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				if(installPos == 1)
				{

				}
				else if(installPos == 2)
				{

				}
				else if(installPos==3) //Save IIS info
				{
					// The combo can hold nothing selectable when no site passed the filters. This
					// check stops the wizard there.
					if(EPiServerURLComboBox.SelectedItem==null || !(EPiServerURLComboBox.SelectedItem is IIsWebServer))
					{
						throw new ErrorMessageException("Select web site", "You must select a web site.", MessageBoxIcon.Information);
					}
					
					selectedWebServer = (IIsWebServer)EPiServerURLComboBox.SelectedItem;
					selectedWebFolder = selectedWebServer.RootVirtualDir;

					// An item whose Value is not an IIsWebFolder, such as the blank first entry,
					// leaves the site root selected.
					NameObjectItem selectedVirtualItem = (NameObjectItem)EPiServerVirtualComboBox.SelectedItem;
                    if (selectedVirtualItem != null && selectedVirtualItem.Value is IIsWebFolder)
                    {
                        selectedWebFolder = (IIsWebFolder)selectedVirtualItem.Value;
                    }
					
					try
					{
						// Any installer class can refuse the site and folder pair by throwing. The
						// first refusal is reported as an incompatible web server, and the page
						// stays.
						foreach(InstallationBaseClass installationClass in InstallationClasses)
						{
							installationClass.ValidateSelectedWebServer(selectedWebServer, selectedWebFolder);
						}

					}
					catch(Exception exc)
					{
						throw new ErrorMessageException("Incompatiable WebServer", exc);
					}

					// The folder must exist on disk, because web.config is loaded from it and
					// files are copied into it.
					if(!Directory.Exists(selectedWebFolder.PhysicalPath))
					{
						throw new ErrorMessageException("Virtual path nonexistent", "The virtual path " + selectedWebFolder.PhysicalPath + " does not exists.", MessageBoxIcon.Information);
					}
					
					try
					{
						// Must be set, and handed to every installer class, before the
						// SelectedWebServer step runs, because those steps and the later
						// web.config edits all go through this one instance.
						this.WebConfigurationUtil = new WebConfigurationUtil(selectedWebFolder.PhysicalPath);
					}
					catch(Exception exc)
					{
						throw new ErrorMessageException("Error loading web.config", MessageBoxIcon.Information, exc);
					}

					foreach(InstallationBaseClass installationClass in InstallationClasses)
					{
						installationClass.WebConfigurationUtil = this.WebConfigurationUtil;
					}

					//Perform optional steps and start loading info
					PerformInstallationProcedureSteps(InstallationProcedureSteps.SelectedWebServer);
					
					//get Configurations from web.config
					if(InstallationConfiguration.InstallSettings_SelectCustomDatabase)
					{
						// Reads the connection string an earlier install left in this site's
						// web.config, so the SQL page can start with its values. A null result
						// leaves the SQL fields unchanged.
						string connectionString = WebConfigurationUtil.GetApplicationSetting(InstallationConfiguration.WebConfigKey_CustomDatabaseConnectionString);
						if(connectionString!=null)
						{
							// Each key is read only when its value ends with ';'. For example,
							// "Server=db1;Database=iv;UID=sa;Password=x;" yields db1, iv, sa and
							// x. A last pair without a trailing ';' is not read. The string
							// written during installation always ends every pair with ';'.
							Match match = Regex.Match(connectionString, @"Server=([^;]+);", RegexOptions.IgnoreCase);
							if(match.Success) SQLServerTextBox.Text = match.Groups[1].Value;
							match = Regex.Match(connectionString, @"Database=([^;]+);", RegexOptions.IgnoreCase);
							if(match.Success) selectedDatabase = match.Groups[1].Value;
							match = Regex.Match(connectionString, @"UID=([^;]+);", RegexOptions.IgnoreCase);
							if(match.Success) selectedSQLUsername = match.Groups[1].Value;
							match = Regex.Match(connectionString, @"Password=([^;]+);", RegexOptions.IgnoreCase);
							if(match.Success) selectedSQLPassword = match.Groups[1].Value;

							// The database and user lists are fetched from the server only when
							// none of database, username or password was found. Otherwise the
							// found values go straight into the fields.
							if(selectedDatabase.Length==0 && selectedSQLUsername.Length==0 && selectedSQLPassword.Length==0)
							{
								if(FillDatabaseCombo(SQLServerTextBox.Text, selectedSQLUsername, selectedSQLPassword, true))
								{
									DatabaseComboBox.SelectedItem = selectedDatabase;
									FillUsersCombo(SQLServerTextBox.Text, selectedSQLUsername, selectedSQLPassword);
									UsernameComboBox.SelectedItem = selectedSQLUsername;
									PasswordText.Text = selectedSQLPassword;
									PasswordText2.Text = selectedSQLPassword;
								}
							}
							else
							{
								// SelectedItem and Text are both set, so the value still shows
								// when the combo's list does not contain it.
								DatabaseComboBox.SelectedItem = selectedDatabase;
								DatabaseComboBox.Text = selectedDatabase;
								UsernameComboBox.SelectedItem = selectedSQLUsername;
								UsernameComboBox.Text = selectedSQLUsername;
								PasswordText.Text = selectedSQLPassword;
								PasswordText2.Text = selectedSQLPassword;
							}

						}
					}
				}
				else if(installPos==4)
				{

				}
				else if(installPos==5) //select license file
				{
					// An empty path skips the licence check. The page says the step can be skipped
					// when a valid licence is already installed.
					if(tb_licenseFile.Text.Length>0)
					{
						if(!File.Exists(tb_licenseFile.Text))
						{
							throw new ErrorMessageException("License file not found", "Select a valid path to the beldaviaLicense.config file");
						}

						try
						{
							// The file is parsed, and it must hold an entry for the configured
							// product name with a valid signature. Any failure, parse errors
							// included, becomes one "License error" box, and the user stays on
							// page 5.
							LicenseFile license = LicenseFile.GetFromXmlFile(tb_licenseFile.Text);
							LicenseData licenseData = license[InstallationConfiguration.License_ProductName];
							if(licenseData == null)
							{
								throw new LicenseException("No license found for " + InstallationConfiguration.License_ProductName + " in the license file");
							}

							licenseData.ValidateSignature(LicenseRuntime.DefaultPublicKey);
						}
						catch(Exception exc)
						{
							throw new Se.AlteTec.ErrorMessageException("Select License file", "License error: " + exc.Message, exc);
						}
					}
				}
				else if(installPos==6) //SQLServer
				{
					string connectionString = null;

					try
					{
						// The trimmed values are kept for DoWork's web.config entry.
						selectedSQLServer = SQLServerTextBox.Text.Trim();
						selectedDatabase = DatabaseComboBox.Text.Trim();
						selectedSQLUsername = UsernameComboBox.Text.Trim();
						selectedSQLPassword = PasswordText.Text.Trim();
						// Both passwords are compared after trimming, so differences in leading or
						// trailing spaces are not a mismatch.
						if(!selectedSQLPassword.Equals(PasswordText2.Text.Trim()))
						{
							MessageBox.Show(this, "Passwords mismatch. Please enter the same password in both password fields", "Passwords mismatch");
							PasswordText.Focus();
							PasswordText.SelectAll();
							return false;
						}

						bool databaseExists = MicrosoftSqlServerUtil.DatabaseExists(SQLServerTextBox.Text, DatabaseComboBox.Text, UseWindowsAuthentication?LoginName:selectedSQLUsername, selectedSQLPassword, UseWindowsAuthentication);
						if(!databaseExists)
						{
							// Answering No returns false. The user stays on page 6, and nothing is
							// stored.
							if(MessageBox.Show("The database is not found, do you want to create it ?", "New database?", MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes)
							{
								try
								{
									MicrosoftSqlServerUtil.CreateDatabase(	selectedSQLServer, 
										selectedDatabase, 
										UseWindowsAuthentication?LoginName:selectedSQLUsername, 
										selectedSQLUsername, 
										selectedSQLPassword,UseWindowsAuthentication);
								}
								catch(Exception exc)
								{
									MessageBox.Show(this, exc.Message, "Error creating database", MessageBoxButtons.OK, MessageBoxIcon.Error);
									return false;
								}
								connectionString = MicrosoftSqlServerUtil.CreateConnectionString(SQLServerTextBox.Text, DatabaseComboBox.Text, UseWindowsAuthentication?LoginName:selectedSQLUsername, selectedSQLPassword,UseWindowsAuthentication);
								// Returns from inside the try block. The finally below still
								// stores the new connection string.
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							connectionString = MicrosoftSqlServerUtil.CreateConnectionString(SQLServerTextBox.Text, DatabaseComboBox.Text, UseWindowsAuthentication?LoginName:selectedSQLUsername, selectedSQLPassword,UseWindowsAuthentication);
						}


						return true;
					}
					finally
					{
						// Runs on every exit from this page, including a password mismatch or a
						// declined database creation. The connection string is only stored when
						// the database was found or has just been created.
						if(connectionString!=null)
						{
							try
							{
								// The string goes under the per-user application data key.
								// Installation_Closing deletes it again whenever the form closes.
								Microsoft.Win32.RegistryKey registryKey = Application.UserAppDataRegistry;
								if(registryKey!=null)
								{
									registryKey.SetValue("CustomDatabaseConnectionString", connectionString);
								}
							}
							catch{}
						}
					}
				}
				else if(installPos==7) 
				{

				}
				else if(installPos==8) 
				{
				}
				else if(installPos==9)//Done
				{
					// A Next click on page 9, which BGWorker_Disposed sets, ends here.
					// Installation_Closing skips its prompt because installationIsFinished is
					// already true.
					this.Close();
				}

				return true;
			}
			catch(ErrorMessageException exc)
			{
				exc.ShowErrorMessage();
				return false;
			}
			catch(Exception exc)
			{
				// Any other error is shown as a generic "An error occurred" box, and the wizard
				// stays open on the same page.
				ErrorMessageException exception = new ErrorMessageException("An error occurred", exc);
				exception.ShowErrorMessage();
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Installation functions

		/// <summary>
		/// Runs one procedure step on every installer class in list order. An exception from a
		/// class is not caught here. On page 3 AfterBackAndNextButtons catches it. During the
		/// install it leaves DoWork early.
		/// </summary>
		private void PerformInstallationProcedureSteps(InstallationProcedureSteps step)
		{
			// Cancellation is checked before and after each installer class. BGWorker is still
			// null on page 3, so the SelectedWebServer step always runs to the end.
			if(BGWorker!=null && BGWorker.CancellationPending) return;

			foreach(InstallationBaseClass installationClass in InstallationClasses)
			{
				installationClass.PerformInstallationStep(step);
				if(BGWorker!=null && BGWorker.CancellationPending) return;
			}
		}

		#endregion

		#region Informational functions

		/// <summary>
		/// Fills the three header lines. Callers pass empty strings to blank the rows they don't
		/// use.
		/// </summary>
		private void ShowInfo(string pHeading, string pTextRow1, string pTextRow2)
		{
			HeadingLabel.Text = pHeading;
			InfoRow1.Text = pTextRow1;
			InfoRow2.Text = pTextRow2;
		}

		/// <summary>
		/// Reads every IIS site on this machine and lets each installer class narrow the array in
		/// turn. A class that throws is skipped, and the array keeps the previous class's result.
		/// If reading the sites fails, _servers keeps what it held before, which is null on the
		/// first run.
		/// </summary>
		private void PopulateWebServers()
		{
			try
			{
				//Get available IIS Servers
				_servers = WebService.WebServers;

				foreach(InstallationBaseClass installationClass in InstallationClasses)
				{
					try
					{
						_servers = installationClass.FilterWebServers(_servers);
					}
					catch{}
				}
			}
			catch{}
		}

		/// <summary>
		/// Rebuilds the virtual folder list for the site selected in the web site combo. The list
		/// holds the root's folders, narrowed by each installer class, with a blank entry first.
		/// Any failure, including a class's filter throwing, empties the list, and page 3 then
		/// keeps the site root.
		/// </summary>
		private void FillServerVirtualCombo()
		{
			EPiServerVirtualComboBox.Text = "";

			try
			{
				if (EPiServerURLComboBox.SelectedItem!=null && EPiServerURLComboBox.SelectedItem is IIsWebServer)
				{
					IIsWebServer server = (IIsWebServer)EPiServerURLComboBox.SelectedItem;
					EPiServerVirtualComboBox.DisplayMember = "Name";

					IIsWebFolder[] folders = server.RootVirtualDir.WebFolders;
					foreach(InstallationBaseClass installationClass in InstallationClasses)
					{
						folders = installationClass.FilterWebFolders(folders);
					}

					// Each item shows the folder's Name. Page 3 reads the item's Value back as the
					// IIsWebFolder.
					ArrayList itemArrayList = NameObjectItem.CreateArrayList(folders, "Name");
					// A blank first entry with a null value means "install into the site root".
					// Page 3 then keeps RootVirtualDir.
					itemArrayList.Insert(0, new NameObjectItem("", null));
					EPiServerVirtualComboBox.DataSource = itemArrayList;
				} 
			} 
			catch
			{
				EPiServerVirtualComboBox.Text = "";
				// no folders of the site chosen before
				EPiServerVirtualComboBox.DataSource = null;
			}
		}

		private void FillDatabaseCombo(string pServer, string pUsername, string pPassword)
		{
			// Always quiet, so opening the dropdown never shows the connection error box.
			FillDatabaseCombo(pServer, pUsername, pPassword, true);
		}
		/// <summary>
		/// A null list means the server could not be reached or access was denied; the combo is
		/// then left empty and false is returned. A database matching the typed name is selected.
		/// Otherwise the text is cleared and the first database is picked.
		/// </summary>
		private bool FillDatabaseCombo(string pServer, string pUsername, string pPassword, bool bQuiet)
		{
			DatabaseComboBox.Items.Clear();
			string[] names;

			// Stays -1 when the typed name is not in the returned list.
			int indexToSelect = -1;

			// With an empty server name no query is made. The list stays empty, the text is
			// cleared and the method still returns true.
			if(pServer!="")
			{
				names = MicrosoftSqlServerUtil.GetDatabases(pServer, UseWindowsAuthentication?LoginName:pUsername, pPassword,UseWindowsAuthentication);
				if(names==null) 
				{
					if(bQuiet==false)
						MessageBox.Show("SQL server not found or access is denied.\nMake sure that you have the used protocol enabled on the SQL server.\nFor example; if you are connecting by entering the ip address in the server field, make sure that the server has the TCP/IP protocol enabled.","",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
				for(int i=0; i<names.Length; i++)
				{
					DatabaseComboBox.Items.Add(names[i]);
					// The comparison is exact and case-sensitive, so a typed "sales" does not
					// match a database named "Sales". With duplicate names, the last match wins.
					if(names[i]==DatabaseComboBox.Text) indexToSelect = i;
				}
			}

			
			if(indexToSelect == -1)
			{
				// For example, a typed "Shop" on a server listing master and model clears the text
				// and selects master.
				DatabaseComboBox.Text = "";

				if(DatabaseComboBox.Items.Count>0)
				{
					DatabaseComboBox.SelectedIndex = 0;
				}
			}
			else
			{
				DatabaseComboBox.SelectedIndex = indexToSelect;
			}
			return true;
		}
	
		
		/// <summary>
		/// The list is only cleared once the server has answered. With no server name, the old
		/// items stay and the first one is selected.
		/// </summary>
		private void FillUsersCombo(string pServer, string pUsername, string pPassword)
		{
			string[] names;

			int indexToSelect = -1;

			if(pServer!="")
			{
				names = MicrosoftSqlServerUtil.GetUsers(pServer, UseWindowsAuthentication?LoginName:pUsername, pPassword,UseWindowsAuthentication);

				// The list is cleared only after the query. A null result returns with the list
				// empty and the typed text left as it was.
				UsernameComboBox.Items.Clear();
				if(names==null) return;

				for(int i=0; i<names.Length; i++)
				{
					UsernameComboBox.Items.Add(names[i]);
					// The match is exact and case-sensitive, as for databases.
					if(names[i]==UsernameComboBox.Text) indexToSelect = i;
				}
			}
			if(indexToSelect == -1)
			{
				UsernameComboBox.Text = "";

				if(UsernameComboBox.Items.Count>0)
				{
					UsernameComboBox.SelectedIndex = 0;
				}
			}
			else
			{
				UsernameComboBox.SelectedIndex = indexToSelect;
			}
		}


		#endregion

		#region Window events

		/// <summary>
		/// Prepares the wizard before the first page. It shrinks the form, loads the configuration,
		/// creates the installer classes in configured order and hooks their events, starts the IIS
		/// scan, copies the configured texts into the pages and then shows page 1.
		/// </summary>
		private void Installation_Load(object sender, System.EventArgs e)
		{
			// The designer lays the pages out side by side on a 1000x1009 form. At run time the
			// form is shrunk to one page, and each page is moved to (8,88) when shown. Size is
			// read after ClientSize is set, so min and max fix the form at the shrunken size.
			ClientSize = new System.Drawing.Size(491, 333);
			MinimumSize = Size;
			MaximumSize = Size;

			//Load configuration
			try
			{
				// The path is relative, so it resolves against the process's current directory.
				// DoWork builds its Files paths from Application.StartupPath instead.
				InstallationConfiguration = global::Installation.Configuration.InstallationConfiguration.LoadConfiguration("Files/setupconfig.xml");
				if(InstallationConfiguration == null) throw new Exception("Error loading Configuration file");
			}
			catch(Exception exc)
			{
				MessageBox.Show(this, "Missing configuration, can't continue!\n" + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Returns so that nothing below runs with a null configuration.
				Application.Exit();
				return;
			}

			InstallationClasses = new InstallationBaseClassList();
			InstallationBaseClass instance;
			foreach(global::Installation.Configuration.InstallerClass installerClass in InstallationConfiguration.InstallerClasses)
			{
				try
				{
					// CreateInstance builds the installer from its configuration entry. Each
					// instance gets the whole configuration before it joins the list.
					instance = installerClass.CreateInstance();
					instance.InstallationConfiguration = InstallationConfiguration;
					InstallationClasses.Add(instance);

					// All four installer events go to handlers that turn them into BGWorker
					// messages.
					instance.ErrorOccuredInInstallation += new InstallationStepEventHandler(InstallerClass_errorOccuredInInstallation);
					instance.InstallationStepDone += new InstallationStepEventHandler(InstallerClass_installationStepDone);
					instance.InstallationStepStarted += new InstallationStepEventHandler(InstallerClass_installationStepStarted);
					instance.InstallationProgressMessage += new InstallationStepEventHandler(InstallerClass_progressMessage);
					
				}
				catch(Exception exc)
				{
					MessageBox.Show(this, "Error when initiating installation process!\n" + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Application.Exit();
				}
			}

			// Reads IIS sites in the background while the welcome and licence pages are shown.
			// Page 3 waits for this thread to finish.
			th_fillIISCombobox = new Thread(new ThreadStart(PopulateWebServers));
			th_fillIISCombobox.Start();

			Text = InstallationConfiguration.Title	;
			rtb_greetingMessage.Text = InstallationConfiguration.GreetingMessage;
			rtb_licenseMessage.Text = InstallationConfiguration.LicenseMessage;
			rtb_licenseFileMessage.Text = InstallationConfiguration.LicenseFileMessage;
			// The configured default database name replaces the designer's. FillDatabaseCombo only
			// keeps it selected when the server lists a database with exactly that name.
			DatabaseComboBox.Text = InstallationConfiguration.InstallProcedure_EnterSQLServer_DefaultDatabaseName;

			BeforeBackAndNextButtons();
		}

		/// <summary>
		/// installationIsFinished is set before Close, so Installation_Closing does not ask a
		/// second time. The close still deletes the stored connection string.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			if(ConfirmQuitApplication())
			{
				installationIsFinished=true;
				this.Close();
			}
		}

		private void NextButton_Click(object sender, System.EventArgs e)
		{
			
			// Next only advances when the current page validates, and never past 8. Page 4 is
			// always skipped, 5 is skipped unless a licence file is asked for, and 6 is skipped
			// unless a custom database is chosen. For example, with both settings off, 3 goes
			// straight to 7.
			if(AfterBackAndNextButtons() && installPos<8)
			{
				installPos++;
				if	(installPos == 4)
					installPos++;
				if (installPos == 5 && InstallationConfiguration.InstallSettings_PromptForLicenseFile==false)
					installPos++;
				if (installPos == 6 && InstallationConfiguration.InstallSettings_SelectCustomDatabase==false)
					installPos++;
				
				BeforeBackAndNextButtons();
			}
		}

		private void BackButton_Click(object sender, System.EventArgs e)
		{
			// Steps back over the same pages Next skips, checked in reverse order (6, then 5, then
			// 4), so a run of skipped pages lands on the last shown one. For example, with both
			// settings off, 7 goes back to 3.
			if(installPos>1)
			{
				installPos--;
				if(installPos==6 && InstallationConfiguration.InstallSettings_SelectCustomDatabase==false)
					installPos--;
				if(installPos==5 && InstallationConfiguration.InstallSettings_PromptForLicenseFile==false)
					installPos--;
				if(installPos==4)
					installPos--;
			}

			// Also called on page 1, where it just redraws the same page.
			BeforeBackAndNextButtons();
		}

		private void PasswordText_Leave(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Fires whenever the selected site changes, including when page 3 binds the list, so the
		/// virtual folder list always follows the selected site.
		/// </summary>
		private void EPiServerURLComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{	
				this.Cursor = Cursors.WaitCursor;
				FillServerVirtualCombo();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Links in the greeting, licence text and licence file note are opened through
		/// Process.Start with the link text.
		/// </summary>
		private void rtb_greetingMessage_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(e.LinkText);
		}

		/// <summary>
		/// Moves focus off the read-only text so that Enter activates Next.
		/// </summary>
		private void rtb_greetingMessage_Enter(object sender, EventArgs e)
		{
			NextButton.Focus();
		}

		#endregion

		#region InstBaseClass event handler
		/// <summary>
		/// Builds a message from the event arguments and hands it to BGWorker.SendMessage. The
		/// worker's Message event then reaches WorkerMessage. A plain error becomes
		/// OperationErrorOccured, which appends the text to the last progress line and shows an
		/// error box.
		/// </summary>
		private void InstallerClass_errorOccuredInInstallation(InstallationBaseClass sender, Se.AlteTec.Installation.InstallationStepEventArgs e)
		{
			BackgroundWorkerMessage message = new BackgroundWorkerMessage();
			message.Message = e.Message;
			message.Title = e.Title;
			message.Success = e.Success;
			if(e is AdvancedInstallationStepEventArgs)
			{
				// Advanced arguments supply a complete message, type included, which replaces the
				// one built above.
				message = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else message.MessageType = MessageTypes.OperationErrorOccured;
			this.BGWorker.SendMessage(message);
		}

		/// <summary>
		/// Plain arguments are sent as ProgressValueChange. When their Message is not null, it also
		/// goes to the progress label.
		/// </summary>
		public void InstallerClass_progressMessage(InstallationBaseClass source, Se.AlteTec.Installation.InstallationStepEventArgs e)
		{
			BackgroundWorkerMessage message = new BackgroundWorkerMessage();
			message.Message = e.Message;
			message.Title = e.Title;
			message.Success = e.Success;
			if(e is AdvancedInstallationStepEventArgs)
			{
				message = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else message.MessageType = MessageTypes.ProgressValueChange;
			this.BGWorker.SendMessage(message);
		}

		/// <summary>
		/// Plain arguments are sent as OperationDone. WorkerMessage appends OK, the message text or
		/// Error to the last progress line, depending on Success and Message.
		/// </summary>
		private void InstallerClass_installationStepDone(InstallationBaseClass sender, Se.AlteTec.Installation.InstallationStepEventArgs e)
		{
			BackgroundWorkerMessage message = new BackgroundWorkerMessage();
			message.Message = e.Message;
			message.Title = e.Title;
			message.Success = e.Success;
			if(e is AdvancedInstallationStepEventArgs)
			{
				message = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}
			else message.MessageType = MessageTypes.OperationDone;
			this.BGWorker.SendMessage(message);
		}

		/// <summary>
		/// An OperationStarted message adds a new timestamped line, and the matching done or error
		/// message then edits that line.
		/// </summary>
		private void InstallerClass_installationStepStarted(InstallationBaseClass sender, Se.AlteTec.Installation.InstallationStepEventArgs e)
		{
			BackgroundWorkerMessage message = new BackgroundWorkerMessage();
			message.Message = e.Message;
			message.Title = e.Title;
			message.Success = e.Success;
			// The type is set before the replacement check, so an advanced message keeps its own
			// type.
			message.MessageType = MessageTypes.OperationStarted;

			if(e is AdvancedInstallationStepEventArgs)
			{
				message = ((AdvancedInstallationStepEventArgs)e).BackgroundWorkerMessage;
			}

			this.BGWorker.SendMessage(message);
		}
		#endregion

		#region Disable auto quit

		/// <summary>
		/// The stored connection string is deleted from the user registry on every close that goes
		/// ahead, whether the install finished or was abandoned. Closing before the end first asks
		/// for confirmation and can be cancelled.
		/// </summary>
		private void Installation_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(!installationIsFinished)
			{
				// Cancelling the prompt leaves the form open and the registry value untouched.
				if(!ConfirmQuitApplication()) 
				{
					e.Cancel = true;
					return;
				}
				try
				{
					Microsoft.Win32.RegistryKey regKey = Application.UserAppDataRegistry;
					if(regKey!=null)
					{
						// Passing false means a value that is already missing is not an error.
						regKey.DeleteValue("CustomDatabaseConnectionString", false);
					}
				}
				catch{}
			}
			else
			{
				try
				{
					Microsoft.Win32.RegistryKey regKey = Application.UserAppDataRegistry;
					if(regKey!=null)
					{
						regKey.DeleteValue("CustomDatabaseConnectionString", false);
					}
				}
				catch{}
			}
		}
		#endregion

		#region Database server/username dropdown code

		/// <summary>
		/// Opening the list reconnects with the current server, user and password fields, so a
		/// change in any of them takes effect on the next drop-down.
		/// </summary>
		private void DatabaseComboBox_DropDown(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			FillDatabaseCombo(this.SQLServerTextBox.Text, this.UsernameComboBox.Text, this.PasswordText.Text);
			this.Cursor = Cursors.Arrow;
		}

		private void UsernameComboBox_DropDown(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// Queries the user list with the current fields each time it opens, as for databases.
			FillUsersCombo(this.SQLServerTextBox.Text, this.UsernameComboBox.Text, this.PasswordText.Text);
			this.Cursor = Cursors.Arrow;
		}
		#endregion
		#region License file
		/// <summary>
		/// The dialog only lists files whose names end in License.config. The chosen path only goes
		/// into the text box, and it is checked when page 5 is left.
		/// </summary>
		private void bu_browseForLicenseFile_Click(object sender, System.EventArgs e)
		{
			if(ofd_selectLicenseFile.ShowDialog(this)==DialogResult.OK)
			{
				tb_licenseFile.Text = ofd_selectLicenseFile.FileName;
			}
		}
		#endregion

		#region Set Rights
		/// <summary>
		/// Called for each folder, virtual directory and subfolder DoWork creates. An exception
		/// here ends the try block of the stage that called it.
		/// </summary>
		private void SetRightsForFolder(string FolderName)
		{
			// The rights go to the account that ASP.NET runs as under IIS, not to every user.
			Microsoft.Win32.Security.SecurityUtil.AddAllRightsForSidToFolder("NETWORK SERVICE", FolderName);
		}
		#endregion

		/// <summary>
		/// Returns true only when the user answers Yes. It is used by the Cancel button and by any
		/// close before the install has finished.
		/// </summary>
		private bool ConfirmQuitApplication()
		{
			return MessageBox.Show("Are you sure you want to end the installation.", "End installation?", MessageBoxButtons.YesNo, MessageBoxIcon.Information)==DialogResult.Yes;
		}


		#region Installation progress
		// This initiates an installation
		private void DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. Each stage reports its own failure as a message and the
			// install carries on to the next stage. Only a pending cancellation stops it, for
			// example one caused by a MessageBoxError or by answering No to a warning.
			BackgroundWorkerMessage message = null;
			// The procedure steps run in a fixed order. PreConnectToDatabase and ConnectToDatabase
			// come first, then an After and a Post step follow each built-in stage, so installer
			// classes can hook in around each stage.
			PerformInstallationProcedureSteps(InstallationProcedureSteps.PreConnectToDatabase);
			if(BGWorker.CancellationPending) return;
			PerformInstallationProcedureSteps(InstallationProcedureSteps.ConnectToDatabase);
			if(BGWorker.CancellationPending) return;

			// database creation
			if(this.InstallationConfiguration.InstallSettings_SelectCustomDatabase)
			{
				// The started message object is reused for the done or error report, so the result
				// lands on the same progress line.
				message = new BackgroundWorkerMessage();
				message.Title = "Create database structure";
				message.MessageType = MessageTypes.OperationStarted;
				BGWorker.SendMessage(message);

				// The database scripts are read from Files\Database next to the executable.
				DirectoryInfo sqlLoc = new DirectoryInfo(Application.StartupPath + "\\Files\\Database");

				try
				{
					// Runs the scripts under Files\Database against the database chosen on page 6,
					// with the same login rule as that page.
					MicrosoftSqlServerUtil.RunDBInstallationScript(this.SQLServerTextBox.Text, DatabaseComboBox.Text, UseWindowsAuthentication?LoginName:this.UsernameComboBox.Text, this.PasswordText.Text, UseWindowsAuthentication, sqlLoc);
					message.Title = "Create database structure";
					message.MessageType = MessageTypes.OperationDone;
					message.Success = true;
					BGWorker.SendMessage(message);
				}
				catch(Exception exc)
				{
					message.MessageType = MessageTypes.OperationErrorOccured;
					// The numbers in these error texts tell the stages apart: 1 database, 2 file
					// copy, 3 folders, 4 virtual directories, 5 configuration, 6 licence merge.
					message.Message = "Error(1): " + exc.Message + "\n\n" + exc.StackTrace;
					message.Success = false;
					BGWorker.SendMessage(message);
				}
			}

			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterConnectToDatabase);
			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostConnectToDatabase);

			if(BGWorker.CancellationPending) return;

			//Delete previously installed files
			if(InstallationConfiguration.DeleteItems!=null && InstallationConfiguration.DeleteItems.Length>0)
			{
				// Null entries in DeleteItems are skipped, and a file that does not exist is left
				// alone.
				message = new BackgroundWorkerMessage();
				message.Title = "Delete outdated files";
				message.MessageType = MessageTypes.OperationStarted;
				message.Success=true;
				BGWorker.SendMessage(message);

				foreach(string fileName in InstallationConfiguration.DeleteItems)
				{
					string filePath = fileName;
					if(filePath!=null)
					{
						try
						{
							// "$webServerPath$" becomes the site's physical folder. For example,
							// "$webServerPath$\bin\old.dll" becomes
							// "C:\Inetpub\wwwroot\bin\old.dll".
							filePath = Regex.Replace(filePath, @"\$webServerPath\$", selectedWebFolder.PhysicalPath);
							FileInfo file = new FileInfo(filePath);
							if(file.Exists)
							{
								// Clears read-only and other attributes first, because
								// FileInfo.Delete throws on a read-only file. A failure is
								// reported for that one file and the loop goes on.
								file.Attributes = FileAttributes.Normal;
								file.Delete();
							}
						}
						catch(Exception exc)
						{
							// The same message object is reused. After a failure its Success stays
							// false and its Message keeps the last error, so the final
							// OperationDone appends that error text to the line.
							message.MessageType = MessageTypes.OperationErrorOccured;
							message.Message = "Error deleting file " + filePath + ".\n" + exc.Message + "\n\n" + exc.StackTrace;
							message.Success= false;
							BGWorker.SendMessage(message);
						}
					}
				}

				message.MessageType = MessageTypes.OperationDone;
				BGWorker.SendMessage(message);
			}
			if(BGWorker.CancellationPending) return;

			//copy all the files
			message = new BackgroundWorkerMessage();
			message.Title = "Copy files";
			message.Success = true;
			message.MessageType = MessageTypes.OperationStarted;
			BGWorker.SendMessage(message);

			try
			{
				// Copies the Files\www tree next to the executable into the chosen folder. This is
				// the same folder where later stages write web.config and the licence file.
				IOUtil.CopyDirectory(Application.StartupPath + "\\Files\\www", selectedWebFolder.PhysicalPath, true, true);
				message.MessageType = MessageTypes.OperationDone;
				BGWorker.SendMessage(message);
			}
			catch(Exception exc)
			{
				message.MessageType = MessageTypes.OperationErrorOccured;
				message.Success = false;
				message.Message = "Error(2): " + exc.Message + "\n\n" + exc.StackTrace;
				BGWorker.SendMessage(message);
			}

			if(BGWorker.CancellationPending) return;
			
			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterCopyFiles);
			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostCopyFiles);

			if(BGWorker.CancellationPending) return;

			//create folders
			if(InstallationConfiguration.Folders != null && InstallationConfiguration.Folders.Length >0)
			{
				message = new BackgroundWorkerMessage();
				message.Success = true;
				message.Title = "Creating folders";
				message.MessageType = MessageTypes.OperationStarted;
				BGWorker.SendMessage(message);

				try
				{
					// A single try covers all folders, so the first failure stops creating the
					// rest.
					foreach(string folderName in InstallationConfiguration.Folders)
					{
						// CreateDirectory also creates missing parent folders and does nothing for
						// a folder that already exists, so running the install again on the same
						// site succeeds at this step.
						string folder = Regex.Replace(folderName, @"\$webServerPath\$", selectedWebFolder.PhysicalPath);
						Directory.CreateDirectory(folder);

						SetRightsForFolder(folder);

                    }
					message.MessageType = MessageTypes.OperationDone;
                    BGWorker.SendMessage(message);
				}
				catch(Exception exc)
				{
					message.MessageType = MessageTypes.OperationErrorOccured;
					message.Message = "Error(3): " + exc.Message + "\n\n" + exc.StackTrace;
					BGWorker.SendMessage(message);
				}
			}

			if(BGWorker.CancellationPending) return;
			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterCreateFolders);
			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostCreateFolders);

			if(BGWorker.CancellationPending) return;

			
			//create virtual directories
			if(InstallationConfiguration.VirtualDirectories.Count > 0)
			{
				// VirtualDirectories is read through Count, so unlike DeleteItems and Folders it
				// is not checked for null.
				message = new BackgroundWorkerMessage();
				message.Title = "Create virtual directories";
				message.Success = true;
				message.MessageType = MessageTypes.OperationStarted;
				BGWorker.SendMessage(message);

				try
				{
					foreach(global::Installation.Configuration.VirtualDirectorySettings virtDirSetting in InstallationConfiguration.VirtualDirectories)
					{
						// An existing virtual directory is only replaced when its setting has
						// Overwrite set.
						if(virtDirSetting.Overwrite || !selectedWebServer.WebFolderExists(virtDirSetting.Name))
						{
							string folder = virtDirSetting.Value;
							folder = Regex.Replace(folder, @"\$webServerPath\$", selectedWebFolder.PhysicalPath);

							// make directory of this one and the subfolders also
							Directory.CreateDirectory(folder);

							SetRightsForFolder(folder);

							if(virtDirSetting.SubFolders!=null)
							{
								foreach(string virtualSubFolderName in virtDirSetting.SubFolders)
								{
									// Subfolder paths are joined with '/', which Windows path APIs
									// accept in the same way as '\'.
									Directory.CreateDirectory(folder + "/" + virtualSubFolderName);
									SetRightsForFolder(folder + "/" + virtualSubFolderName);

								}
							}

							// Both the existence check above and the creation here go through the
							// selected site, not the chosen virtual folder.
							IIsWebFolder webFolder = selectedWebServer.CreateWebFolder(virtDirSetting.Name, folder);

							if(virtDirSetting.IsApplication)
							{
								webFolder.CreateApplication(ApplicationRunningMode.OutOfProcess);
							}
						}
					}
					message.MessageType = MessageTypes.OperationDone;
					BGWorker.SendMessage(message);
				}
				catch(Exception exc)
				{
					// For example: "Create virtual directories on <No hostname
					// set>(WEB01(1):80/iv)".
					string hostName = "<No hostname set>";
					if(selectedWebServer.DefaultHostname!=null) hostName = selectedWebServer.DefaultHostname;

					message.MessageType = MessageTypes.OperationErrorOccured;
					message.Title = "Create virtual directories on " + hostName + "(" + selectedWebServer.IIsWebService.ServerName + "(" + selectedWebServer.Id + "):" + selectedWebServer.DefaultPort + selectedWebFolder.VirtualPath + ")";
					message.Message = "Error(4): " + exc.Message + "\n\n" + exc.StackTrace;
					message.Success = false;
					BGWorker.SendMessage(message);
				}
			}
			if(BGWorker.CancellationPending) return;
			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterCreateVirtualDirectories);
			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostCreateVirtualDirectories);

			if(BGWorker.CancellationPending) return;

			//Config
			message = new BackgroundWorkerMessage();
			message.Success = true;
			message.Title = "Configure " + InstallationConfiguration.ProductName;
			message.MessageType = MessageTypes.OperationStarted;
			BGWorker.SendMessage(message);
			try
			{
				// The machine name is only used in the URL when the site has neither a fixed IP
				// address nor a host name.
				string hostname = Dns.GetHostName();
				if(hostname==null) hostname="localhost";


				string configUrl;
				if(selectedWebServer.DefaultIPAddress==null || selectedWebServer.DefaultIPAddress == IPAddress.None)
				{
					if(selectedWebServer.DefaultHostname==null || selectedWebServer.DefaultHostname.Length==0)
					{
						configUrl = "http://" + hostname + ":" + selectedWebServer.DefaultPort + selectedWebFolder.VirtualPath;
					}
					else
					{
						configUrl = "http://" + selectedWebServer.DefaultHostname + ":" + selectedWebServer.DefaultPort + selectedWebFolder.VirtualPath;
					}
				}
				else
				{
					configUrl = "http://" + selectedWebServer.DefaultIPAddress + ":" + selectedWebServer.DefaultPort + selectedWebFolder.VirtualPath;
				}

				//Check is web.config exists
				if(!File.Exists(selectedWebFolder.PhysicalPath + "\\web.config"))
				{
					try
					{
						// A site without web.config is first given the default one embedded in
						// this assembly, so the settings below have a file to merge into.
						string configString;
						// The resource name must match the embedded file exactly. A wrong name
						// gives a null stream, the StreamReader constructor throws, and the catch
						// below reports it.
						using (StreamReader reader = new StreamReader(typeof(Installation).Assembly.GetManifestResourceStream("Installation.defaultWeb.config"),true))
							configString = reader.ReadToEnd();
						using (StreamWriter writer = File.CreateText(selectedWebFolder.PhysicalPath + "\\web.config"))
							writer.Write(configString);
					}
					catch(Exception exc)
					{
						// The MessageBoxError handler cancels the worker. Once it has run, the
						// cancellation checks that follow end the install.
						message.MessageType = MessageTypes.MessageBoxError;
						message.Message = "Cannot create web.config.\n" + exc.Message;
						BGWorker.SendMessage(message);
					}
				}

				if(BGWorker.CancellationPending) return;				

				//change webconfigsettings

				//Custom database connection
				if(InstallationConfiguration.InstallSettings_SelectCustomDatabase)
				{
					// Written in the same "Key=value;" form that the regexes on page 3 read back,
					// so the next run on this site pre-fills the fields.
					WebConfigurationUtil.SetApplicationSetting(InstallationConfiguration.WebConfigKey_CustomDatabaseConnectionString, "Server=" + selectedSQLServer + ";Database=" + selectedDatabase + ";UID=" + selectedSQLUsername + ";Password=" + selectedSQLPassword + ";");
				}

				XmlElement xmlWebConfig = InstallationConfiguration.WebConfig;

				if(xmlWebConfig!=null)
				{
					string innerXml = xmlWebConfig.InnerXml;
					// The three placeholders in the configured web.config fragment are filled in
					// before it is merged.
					innerXml = Regex.Replace(innerXml, @"\$configPath\$", configUrl);
					innerXml = Regex.Replace(innerXml, @"\$selectedWebSiteVirtualPath\$", selectedWebFolder.VirtualPath);
					innerXml = Regex.Replace(innerXml, @"\$webServerPath\$", selectedWebFolder.PhysicalPath);

					// lets set the Configuration in the web.config
					xmlWebConfig.InnerXml = innerXml;
					WebConfigurationUtil.MergeXmlData(xmlWebConfig);
				}

				message.MessageType = MessageTypes.OperationDone;
				// Message is cleared so that the done line shows OK rather than leftover text.
				message.Message = null;
				message.Success = true;
				BGWorker.SendMessage(message);
			}
			catch(Exception exc)
			{
				message.MessageType = MessageTypes.OperationErrorOccured;
				message.Message = "Error(5): " + exc.Message + "\n\n" + exc.StackTrace;
				message.Success = false;
				BGWorker.SendMessage(message);
			}

			if(BGWorker.CancellationPending) return;

			
			//after WebConfiguration Edit
			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterWebConfigEdit);
			if(BGWorker.CancellationPending) return;
			
			//after WebConfiguration Edit
			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostWebConfigEdit);

			// Runs only when page 5 was shown and a path was entered there.
			if(InstallationConfiguration.InstallSettings_PromptForLicenseFile && tb_licenseFile.Text.Length>0)
			{
				message = new BackgroundWorkerMessage();
				message.Title = "Merging license file";
				message.Success = true;
				message.MessageType = MessageTypes.OperationStarted;
				BGWorker.SendMessage(message);
				try
				{
					LicenseFile customerLicenseFile = LicenseFile.GetFromXmlFile(tb_licenseFile.Text);
					LicenseData customerLicenseData = customerLicenseFile[InstallationConfiguration.License_ProductName];
					// The signature is checked again here, because the file on disk may have
					// changed since page 5 accepted it.
					customerLicenseData.ValidateSignature(LicenseRuntime.DefaultPublicKey);
					LicenseFile installationLicense = null;
					// A .config licence file is preferred over a .xml one. Either way, the merged
					// result is always saved as beldaviaLicense.config.
					if(File.Exists(selectedWebFolder.PhysicalPath + "\\beldaviaLicense.config"))
					{
						installationLicense = LicenseFile.GetFromXmlFile(selectedWebFolder.PhysicalPath + "\\beldaviaLicense.config");
					}
					else if(File.Exists(selectedWebFolder.PhysicalPath + "\\beldaviaLicense.xml"))
					{
						installationLicense = LicenseFile.GetFromXmlFile(selectedWebFolder.PhysicalPath + "\\beldaviaLicense.xml");
					}
					else
					{
						installationLicense = new LicenseFile();
					}

					// The customer's entry is set on the licence file loaded or created above, and
					// the result is saved into the site folder.
					installationLicense.SetLicense(customerLicenseData);

					installationLicense.SaveToXmlFile(selectedWebFolder.PhysicalPath + "\\beldaviaLicense.config");
					message.MessageType = MessageTypes.OperationDone;
					BGWorker.SendMessage(message);
				}
				catch(Exception exc)
				{
					message.MessageType = MessageTypes.OperationErrorOccured;
					message.Message = "Error(6): " + exc.Message  + "\n\n" + exc.StackTrace;
					message.Success = false;
					BGWorker.SendMessage(message);
				}
			}
			
			if(BGWorker.CancellationPending) return;

			PerformInstallationProcedureSteps(InstallationProcedureSteps.AfterMergeLicense);
			if(BGWorker.CancellationPending) return;
			
			PerformInstallationProcedureSteps(InstallationProcedureSteps.PostMergeLicense);
			

		}
		
		/// <summary>
		/// Turns each worker message into a change on the progress page. Started adds a line, done
		/// and errors extend the last line, the progress kinds drive the bar and the label, and the
		/// two message box kinds ask or report and may cancel the worker.
		/// </summary>
		private void WorkerMessage(object sender, MessageEventArgs message)
		{
			// Only BackgroundWorkerMessage instances are handled; other messages are ignored.
			BackgroundWorkerMessage backgroundMessage = message as BackgroundWorkerMessage;
			if(backgroundMessage!=null)
			{
				switch(backgroundMessage.MessageType)
				{
					case MessageTypes.OperationStarted:
						// Selecting the newest line keeps the list scrolled to the current stage.
						int messageIndex = this.ProgressListBox.Items.Add(DateTime.Now + " - " + backgroundMessage.Title);
						this.ProgressListBox.Update();
						ProgressListBox.SelectedIndex = messageIndex;
						break;

					case MessageTypes.OperationDone:
						// Appends the result to the last list line. That line was added by the
						// matching OperationStarted, so the list must not be empty here.
						ProgressListBox.Items[ProgressListBox.Items.Count-1] = ProgressListBox.Items[ProgressListBox.Items.Count-1] + " - " + (backgroundMessage.Success? (backgroundMessage.Message==null? "OK" : backgroundMessage.Message):(backgroundMessage.Message==null? "Error" : backgroundMessage.Message));
						this.ProgressListBox.Update();
						break;

					// Unlike MessageBoxError, this kind shows the box without calling CancelAsync.
					case MessageTypes.OperationErrorOccured:

						ProgressListBox.Items[ProgressListBox.Items.Count-1] = ProgressListBox.Items[ProgressListBox.Items.Count-1] + " - " + (backgroundMessage.Message==null? "Error" : backgroundMessage.Message);
						MessageBox.Show(backgroundMessage.Message, backgroundMessage.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;

					case MessageTypes.ProgressMessage:
						ProgressLabel.Text = backgroundMessage.Message;
						break;

					case MessageTypes.ProgressValueChange:
						// Value must lie between the bar's Minimum and Maximum, and ProgressBar
						// throws ArgumentOutOfRangeException otherwise. A ProgressMaxValueChange
						// therefore has to come first for values above the default maximum of 100.
						ProgressBar.Value = backgroundMessage.ProgressCurrentValue;
						if(backgroundMessage.Message!=null)
						{
							ProgressLabel.Text = backgroundMessage.Message;
						}
						break;

					case MessageTypes.ProgressMaxValueChange:
						// Restarts the bar at zero for the new range before the maximum changes.
						ProgressBar.Value = 0;
						ProgressBar.Maximum = backgroundMessage.ProgressMaxValue;
						if(backgroundMessage.Message!=null)
						{
							ProgressLabel.Text = backgroundMessage.Message;
						}
						break;

					case MessageTypes.MessageBoxWarning:
						// No is the default button. Answering No aborts the install through
						// CancelAsync.
						if(MessageBox.Show(this, backgroundMessage.Message, backgroundMessage.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
						{
							ProgressListBox.Items.Add(DateTime.Now + " - Installation aborted");
							this.BGWorker.CancelAsync();
						}
						break;
					case MessageTypes.MessageBoxError:
						ProgressListBox.Items[ProgressListBox.Items.Count-1] = ProgressListBox.Items[ProgressListBox.Items.Count-1] + " - " + (backgroundMessage.Message==null? "Error" : backgroundMessage.Message);
						MessageBox.Show(this, backgroundMessage.Message, backgroundMessage.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						// DoWork sees this at its next CancellationPending check, so the stage
						// already under way still runs to its end.
						this.BGWorker.CancelAsync();
						break;
				}
			}
		}

		private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e) 
		{
			//unused
		}

		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.Cursor = Cursors.Arrow;
			// An error, or an abort through CancelAsync, ends the install before its last step.
			string result = e.Error != null ? "Installation failed!\n" + e.Error.Message
				: e.Cancel || BGWorker.CancellationPending ? "Installation aborted!" : "Installation finished!";
			// DefaultDesktopOnly shows the box on the active desktop, even when the wizard is not
			// in front.
			MessageBox.Show(result, "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			// Disposing the worker raises its Disposed event. BGWorker_Disposed, subscribed when
			// the worker was set up, then turns Next into a Close button.
			BGWorker.Dispose();
		}

		#endregion
		#region Question


		/// <summary>
		/// Shows the question's own message box, with this form as its owner.
		/// </summary>
		private void BGWorker_Question(object sender, QuestionArgs e)
		{
			e.ShowMessageBox(this);
		}
		#endregion
		#region BGWorker disposed
		/// <summary>
		/// Puts the wizard in its closing state. installPos 9 makes the next Next click close the
		/// form through AfterBackAndNextButtons, and installationIsFinished lets
		/// Installation_Closing skip the quit prompt.
		/// </summary>
		private void BGWorker_Disposed(object sender,EventArgs e)
		{
			try
			{
				installationIsFinished = true;
				//finished
				installPos=9;
				NextButton.Text = "Close";
				ProgressPanel.Enabled = true;
				NextButton.Enabled = true;
				// The list is disabled in the designer and only becomes scrollable once the
				// install is over.
				ProgressListBox.Enabled = true;
				ProgressListBox.ScrollAlwaysVisible = true;
			}
			catch{}
		}
		#endregion

		private void Installation_Closed(object sender, System.EventArgs e)
		{
			
		}
	}
}
