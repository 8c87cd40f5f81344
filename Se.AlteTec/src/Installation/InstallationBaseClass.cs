using System;
using System.Windows.Forms;
using System.Collections;

using Se.AlteTec.DirectoryServices;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Windows.Forms;


namespace Se.AlteTec.Installation
{
	public class InstallationStepEventArgs : EventArgs
	{
		public string Title = null;
		public bool Success = false;
		public string Message = null;
		public InstallationStepEventArgs()
		{}
		public InstallationStepEventArgs(string title, bool success, string message)
		{
			Title = title;
			Success = success;
			Message = message;
		}
	}

	public class AdvancedInstallationStepEventArgs : InstallationStepEventArgs
	{
		/// <summary>
		/// Carries the worker message along with the step data; null when none was given.
		/// </summary>
		public Event.BackgroundWorkerMessage BackgroundWorkerMessage = null;
		public AdvancedInstallationStepEventArgs()
		{}
		public AdvancedInstallationStepEventArgs(string title, bool success, string message)
			: this(title, success, message, null)
		{}
		public AdvancedInstallationStepEventArgs(string title, bool success, string message, Event.BackgroundWorkerMessage backgroundWorkerMessage)
			: base(title, success, message)
		{
			this.BackgroundWorkerMessage = backgroundWorkerMessage;
		}
	}

	/// <summary>
	/// Summary description for InstallationBaseclass.
	/// </summary>
	public abstract class InstallationBaseClass
	{
		public const string CustomDatabaseConnectionStringRegistryValueName = "CustomDatabaseConnectionString";

		#region properties
		private WebConfigurationUtil _webConfigurationUtil = null;

		/// <summary>
		/// An object of this type is created if updates or read operations needs to be performed on web.config.
		/// </summary>
		public WebConfigurationUtil WebConfigurationUtil
		{
			get
			{
				return this._webConfigurationUtil;
			}
			set
			{
				this._webConfigurationUtil = value;
			}
		}

		private IConfigurationList _installationConfiguration = null;

		/// <summary>
		/// Installation configuration.
		/// </summary>
		public IConfigurationList InstallationConfiguration
		{
			get
			{
				return this._installationConfiguration;
			}
			set
			{
				this._installationConfiguration = value;
			}
		}
		#endregion

		#region protected methods

		//fields used for adding and removing delegates
		private InstallationStepEventHandler InstallationStepStartedEvent;
		/// <summary>
		/// The events are backed by these private delegates so only this class and subclasses can
		/// raise them through the On methods.
		/// </summary>
		private InstallationStepEventHandler InstallationStepDoneEvent;
		private InstallationStepEventHandler ErrorOccuredInInstallationEvent;
		private InstallationStepEventHandler InstallationProgressMessageEvent;



		/// <summary>
		/// Raises the <see cref="InstallationStepStarted"/> event
		/// </summary>
		/// <param name="e">A <see cref="InstallationStepEventArgs"/> that contains the event data.</param>
		protected void OnInstallationStepStarted(InstallationStepEventArgs e)
		{
			// Copying to a local first would keep a handler removed on another thread from causing
			// a null call; here the field is read twice.
			if (InstallationStepStartedEvent != null)
				InstallationStepStartedEvent (this,e);
		}

		/// <summary>
		/// Raises the <see cref="InstallationStepDone"/> event
		/// </summary>
		/// <param name="e">A <see cref="InstallationStepEventArgs"/> that contains the event data.</param>
		protected void OnInstallationStepDone(InstallationStepEventArgs e)
		{
			if (InstallationStepDoneEvent != null)
				InstallationStepDoneEvent (this,e);
		}

		/// <summary>
		/// Raises the <see cref="ErrorOccuredInInstallation"/> event
		/// </summary>
		/// <param name="e">A <see cref="InstallationStepEventArgs"/> that contains the event data.</param>
		protected void OnErrorOccuredInInstallation(InstallationStepEventArgs e)
		{
			if (ErrorOccuredInInstallationEvent != null)
				ErrorOccuredInInstallationEvent (this,e);
		}

		/// <summary>
		/// Raises the <see cref="InstallationProgressMessage"/> event
		/// </summary>
		/// <param name="e">A <see cref="InstallationStepEventArgs"/> that contains the event data.</param>
		protected virtual void OnInstallationProgressMessage(InstallationStepEventArgs e)
		{
			// The only virtual raiser, so subclasses can change how progress messages are passed
			// on.
			if (InstallationProgressMessageEvent != null)
				InstallationProgressMessageEvent (this,e);
		}
		#endregion

		#region public methods

		/// <summary>
		/// Does nothing by default; a step acts only on steps its subclass handles.
		/// </summary>
		public virtual void PerformInstallationStep(InstallationProcedureSteps step)
		{}


		public virtual void ValidateSelectedWebServer(IIsWebServer server, IIsWebFolder folder)
		{
			//no validation
		}

		/// <summary>
		/// Returns every server unchanged by default; subclasses may narrow the list.
		/// </summary>
		public virtual IIsWebServer[] FilterWebServers(IIsWebServer[] servers)
		{
			return servers;
		}

		public virtual IIsWebFolder[] FilterWebFolders(IIsWebFolder[] folders)
		{
			return folders;
		}

		#endregion


		#region events

		public event InstallationStepEventHandler InstallationStepStarted
		{
			add
			{
				InstallationStepStartedEvent +=value;
			}
			remove
			{
				InstallationStepStartedEvent -=value;
			}
		}

		public event InstallationStepEventHandler InstallationStepDone
		{
			add
			{
				InstallationStepDoneEvent +=value;
			}
			remove
			{
				InstallationStepDoneEvent -=value;
			}
		}

		public event InstallationStepEventHandler ErrorOccuredInInstallation
		{
			add
			{
				ErrorOccuredInInstallationEvent +=value;
			}
			remove
			{
				ErrorOccuredInInstallationEvent -=value;
			}
		}

		public event InstallationStepEventHandler InstallationProgressMessage
		{
			add
			{
				InstallationProgressMessageEvent +=value;
			}
			remove
			{
				InstallationProgressMessageEvent -=value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Simple collection for instances of type <see cref="InstallationBaseClass"/>.
	/// </summary>
	public class InstallationBaseClassList : System.Collections.CollectionBase 
	{
		/// <summary>
		/// Simple indexer.
		/// </summary>
		public InstallationBaseClass this[int i] 
		{
			get { return (InstallationBaseClass) List[i];}
			set { List[i] = value; } 
		}		
		
		/// <summary>
		/// Add an instance.
		/// </summary>
		/// <param name="installationBaseClass"></param>
		/// <returns></returns>
		public int Add(InstallationBaseClass installationBaseClass) 
		{ 
			return List.Add(installationBaseClass);
		}
		/// <summary>
		/// Remove an instance.
		/// </summary>
		/// <param name="installationBaseClass"></param>
		public void Remove(InstallationBaseClass installationBaseClass) 
		{
			List.Remove(installationBaseClass);
		}
		/// <summary>
		/// Get the index for a specific instance.
		/// </summary>
		/// <param name="installationBaseClass">The instance to find.</param>
		/// <returns>Index in list or -1 if not present</returns>
		public int GetIndex(InstallationBaseClass installationBaseClass) 
		{
			for (int i=0; i < Count; i++)
			{
				// Compares by reference.
				if (this[i] == installationBaseClass)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Insert a new instance to the list.
		/// </summary>
		/// <param name="index">The index to put the instance at.</param>
		/// <param name="installationBaseClass">The instance to insert.</param>
		public void Insert(int index, InstallationBaseClass installationBaseClass) 
		{ 
			List.Insert(index, installationBaseClass); 
		}
		/// <summary>
		/// Simple validator.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsert(int index, object value) 
 		{
			// The typed methods already restrict the type; these checks also cover the untyped
			// IList access.
			if (!(value is InstallationBaseClass))
				throw new ArgumentException("value must be of type InstallationBaseClass.", "value");
		}
		/// <summary>
		/// Simple validator.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemove(int index, object value) 
 		{
			if (!(value is InstallationBaseClass))
				throw new ArgumentException("value must be of type InstallationBaseClass.", "value");
		}
		/// <summary>
		/// Simple validator.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnSet(int index, object oldValue, object newValue) 
 		{
			if (!(newValue is InstallationBaseClass))
				throw new ArgumentException("newValue must be of type InstallationBaseClass.", "newValue");
		}

		/// <summary>
		/// Simple validator.
		/// </summary>
		/// <param name="value"></param>
		protected override void OnValidate(object value)  
		{
			if (!(value is InstallationBaseClass))
				throw new ArgumentException("value must be of type InstallationBaseClass.");
		}
	}
}
