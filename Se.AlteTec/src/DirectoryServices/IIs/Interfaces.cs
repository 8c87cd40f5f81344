using System;
using System.Collections;
using System.DirectoryServices;
using System.Net;

namespace Se.AlteTec.DirectoryServices.IIs
{
	#region Directory specifik types
	/// <summary>
	/// The class representes a wrapper for IIsWebServer in the directory service.
	/// </summary>
	/// <remarks>
	/// Uses the directory service.
	/// </remarks>
	public class IIsWebServer : IIsDirectoryEntry
	{
		/// <summary>
		/// The default schema class name in the directory for a IIsWebServer
		/// </summary>
		public const string DefaultSchemaClassName = "IIsWebServer";

		/// <summary>
		/// Id
		/// </summary>
		/// <remarks>
		/// Gets the directory entry identifier,
		/// also check IIsWebService.NextId
		/// </remarks>
		public int Id
		{
			get
			{
				// The entry name is the numeric site id, so this throws FormatException for any
				// entry whose name is not an integer.
				return Int32.Parse(this.Name);
			}
		}

		/// <summary>
		/// The descriptive comment for the Web server
		/// </summary>
		public string ServerComment
		{
			get
			{
				try
				{
					PropertyValueCollection pvColl = this.Properties["ServerComment"];
					if (pvColl != null && pvColl.Value != null)
						return pvColl.Value.ToString();
				}
				catch(Exception)
				{
				}
				// Falls back to a bracketed label with the entry name when the property is
				// missing, null or unreadable, so display code never gets null.
				return "[IIsWebServer " + this.Name + "]";
			}
			set
			{
				// Setting the value writes through at once; each assignment commits to the
				// directory.
				this.Properties["ServerComment"].Value = value;
				this.CommitChanges();
			}
		}

		private ServerBindingList _serverBindings = null;

		/// <summary>
		/// A list of IP binding combinations for a specific Web server.
		/// </summary>
		public ServerBindingList ServerBindings
		{
			get
			{
				// Built lazily and then cached, so bindings changed on the server by other code
				// are not seen again on this instance.
				if (_serverBindings == null)
				{
					_serverBindings = new ServerBindingList(this);
				}
				return _serverBindings;
			}
		}

		/// <summary>
		/// Current state of a Web server.
		/// </summary>
		public ServerStates ServerState
		{
			get
			{
				try
				{
					// The stored value is parsed as an integer and cast; any missing or unparsable
					// value reads as Stopped rather than throwing.
					return (ServerStates) Int32.Parse(this.Properties["ServerState"].Value.ToString());
				}
				catch
				{
					return ServerStates.Stopped;
				}
			}
		}

		/// <summary>
		/// Saved pointer to parent web service (required by instances attached
		/// to an arraylist
		/// </summary>
		private IIsWebService _iisWebService;
		/// <summary>
		/// The parent web service.
		/// </summary>
		public IIsWebService IIsWebService
		{
			get
			{
				// Resolved from Parent only when no web service was stored, and the result is kept
				// for later calls.
				if (_iisWebService == null)
					_iisWebService = Parent as IIsWebService;
				return _iisWebService;
			}
		}

		private IIsWebVirtualDir _rootVirtualDir;
		/// <summary>
		/// Root Virtual Dir Object
		/// </summary>
		public IIsWebVirtualDir RootVirtualDir
		{
			get
			{
				if (_rootVirtualDir == null)
				{
					// The root virtual dir is addressed by appending "/Root" to this server's
					// directory path.
					_rootVirtualDir = new IIsWebVirtualDir(Path + "/Root");
				}
				return _rootVirtualDir;
			}
		}

		/// <summary>
		/// Default Host
		/// </summary>
		public string DefaultHostname
		{
			get
			{
				// The first binding counts as the default; with no bindings the host name is null.
				if (this.ServerBindings.Count > 0)
				{
					return this.ServerBindings[0].HostName;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Default Port
		/// </summary>
		[CLSCompliant(false)]
		public ushort DefaultPort
		{
			get
			{
				if (this.ServerBindings.Count > 0)
				{
					return this.ServerBindings[0].Port;
				}
				else
				{
					// With no bindings the port falls back to 80, the same default ServerBinding
					// uses.
					return 80;
				}
			}
		}

		/// <summary>
		/// Default IP Address
		/// </summary>
		public IPAddress DefaultIPAddress
		{
			get
			{
				if (this.ServerBindings.Count > 0)
				{
					return this.ServerBindings[0].IP;
				}
				else
				{
					// IPAddress.None is returned rather than null when no binding exists; a
					// binding whose IP is null still yields null here.
					return IPAddress.None;
				}
			}
		}


		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="webServer"></param>
		public IIsWebServer(DirectoryEntry webServer) : base(webServer)
		{}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="webService"></param>
		/// <param name="webServer"></param>
		[Obsolete("Use IIsWebServer(DirectoryEntry webServer) instead", true)]
		public IIsWebServer(IIsWebService webService, DirectoryEntry webServer) : base(webServer)
		{
			_iisWebService = webService;
		}

		/// <summary>
		/// Starts the server and change its state to Start.
		/// </summary>
		public void Start()
		{
			try
			{
				// Each state change is followed by RefreshCache so that ServerState reads the new
				// value instead of the cached one.
				Invoke("Start", null);
				this.RefreshCache();
			}
			catch(Exception e)
			{
				// Rethrowing with "throw e" resets the stack trace to this line.
				throw e;
			}
		}

		/// <summary>
		/// Stops the server.
		/// </summary>
		public void Stop()
		{
			Invoke("Stop", null);
			this.RefreshCache();
		}

		/// <summary>
		/// Pause the server.
		/// </summary>
		public void Pause()
		{
			Invoke("Pause", null);
			this.RefreshCache();
		}

		/// <summary>
		/// Continue the server again after pause.
		/// </summary>
		public void Continue()
		{
			Invoke("Continue", null);
			this.RefreshCache();
		}

		/// <summary>
		/// Simile to web server name
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Reading ServerComment and ServerState here never throws, since both fall back on
			// failure.
			return this.ServerComment + " ServerState: " + this.ServerState;
		}

		/// <summary>
		/// Creates a web folder (virtual dir or directory).
		/// </summary>
		/// <param name="virtualPath">The virtual path to the folder.</param>
		/// <param name="absolutePath">The real path. If sareted to null a directory is created, otherwice a virtual dir is created.</param>
		/// <returns></returns>
		public IIsWebFolder CreateWebFolder(string virtualPath, string absolutePath)
		{
			// Backslashes become slashes and one leading and one trailing slash are stripped, so
			// "\a\b\" and "a/b" give the same parts.
			virtualPath = virtualPath.Replace("\\", "/");
			if (virtualPath.StartsWith("/"))
				virtualPath = virtualPath.Substring(1);
			if (virtualPath.EndsWith("/"))
				virtualPath = virtualPath.Substring(0, virtualPath.Length - 1);

			string[] parts = virtualPath.Split('/');
			DirectoryEntry dirEntry = this.RootVirtualDir.DirectoryEntry;
			string currentPath = dirEntry.Path;
			// Every part except the last is an intermediate folder; empty parts from doubled
			// slashes are skipped.
			for (int i = 0; i < (parts.Length - 1); i++)
			{
				if (parts[i].Length > 0)
				{
					currentPath += "/" + parts[i];
					DirectoryEntry deVirtualDir = null;
					try
					{
						// A path that cannot be bound or refreshed counts as missing and is
						// created as a plain web directory under the current parent.
						deVirtualDir = new DirectoryEntry(currentPath);
						deVirtualDir.RefreshCache();
					}
					catch(Exception)
					{
						deVirtualDir = null;
					}
					if (deVirtualDir == null)
					{
						deVirtualDir = IIsWebDirectory.Create(dirEntry, parts[i]).DirectoryEntry;
					}
					dirEntry = deVirtualDir;
				}
			}
			IIsWebFolder newFolder = null;
			// The last part names the folder to return; an existing entry of any folder kind is
			// reused and absolutePath is then ignored.
			string foldername = parts[parts.Length - 1];
			currentPath += "/" + foldername;
			try
			{
				DirectoryEntry deVirtualDir = new DirectoryEntry(currentPath);
				deVirtualDir.RefreshCache();
				if (deVirtualDir != null)
				{
					newFolder = (IIsWebFolder) IIsDirectoryEntry.GetIIsDirectoryEntry(deVirtualDir, typeof(IIsWebFolder));
				}
			}
			catch(Exception)
			{
			}
			if (newFolder == null)
			{
				// A non-null absolutePath makes a virtual dir mapped to it; null makes a plain web
				// directory.
				if (absolutePath != null)
				{
					newFolder = IIsWebVirtualDir.Create(dirEntry, foldername, absolutePath);
				}
				else
				{
					newFolder = IIsWebDirectory.Create(dirEntry, foldername);
				}
			}
			return newFolder;
		}

		/// <summary>
		/// If a web folder already has been created at the
		/// specified virtual path this method will return true
		/// otherwice it will return false.
		/// The method will only search one level down in the hierachy.
		/// I.e. if we search for MyDir/MySubDir and only MyDir exists we will
		/// return false.
		/// </summary>
		/// <param name="virtualPath">path to the specified folder</param>
		/// <returns>returns true if it exists as described above</returns>
		public bool WebFolderExists(string virtualPath)
		{
			// Normalised the same way as in CreateWebFolder so both methods agree on which entry a
			// path names.
			virtualPath = virtualPath.Replace("\\", "/");
			if (virtualPath.StartsWith("/"))
				virtualPath = virtualPath.Substring(1);
			if (virtualPath.EndsWith("/"))
				virtualPath = virtualPath.Substring(0, virtualPath.Length - 1);

			string[] parts = virtualPath.Split('/');
			DirectoryEntry dirEntry = this.RootVirtualDir.DirectoryEntry;
			for (int i = 0; i < (parts.Length - 1); i++)
			{
				if (parts[i].Length > 0)
				{
					DirectoryEntry deVirtualDir = null;
					try
					{
						// Unlike CreateWebFolder this looks children up with Find, and any failure
						// counts as not found.
						deVirtualDir = dirEntry.Children.Find(parts[i]);
					}
					catch
					{}
					if (deVirtualDir == null)
					{
						// Returns false as soon as an intermediate folder is missing; nothing is
						// created.
						return false;
					}
					dirEntry = deVirtualDir;
				}
			}
			IIsWebFolder newFolder = null;
			string foldername = parts[parts.Length - 1];
			try
			{
				DirectoryEntry deVirtualDir = dirEntry.Children.Find(foldername);
				if (deVirtualDir != null)
				{
					newFolder = (IIsWebFolder) IIsDirectoryEntry.GetIIsDirectoryEntry(deVirtualDir, typeof(IIsWebFolder));
				}
			}
			catch
			{}
			return (newFolder != null);
		}


		private bool disposed = false;
		/// <summary>
		/// Override Dispose
		/// </summary>
		public override void Dispose()
		{
			// The root virtual dir is disposed only once, while base.Dispose runs on every call.
			if (!disposed)
			{
				if (this._rootVirtualDir != null)
				{
					this._rootVirtualDir.Dispose();
				}
				disposed = true;
			}
			base.Dispose();
		}


		/// <summary>
		/// Static method for creating a web server.
		/// </summary>
		/// <param name="webService">The parent</param>
		/// <param name="id">The id of the new web server</param>
		/// <param name="rootFolderPath">The path to the root folder of the server</param>
		/// <returns>The new web server</returns>
		public static IIsWebServer Create(IIsWebService webService, int id, string rootFolderPath)
		{
			// Fails before touching the directory so that no site entry is left behind for a
			// missing folder.
			if (!System.IO.Directory.Exists(rootFolderPath))
				throw new System.IO.DirectoryNotFoundException("path not found:\n" + rootFolderPath);
			
			DirectoryEntry wsParent = webService.DirectoryEntry;
			// The new site's entry name is the id as a string, which Id later parses back to an
			// integer.
			DirectoryEntry webEntry = (DirectoryEntry) wsParent.Invoke("Create", new object[] 
				{DefaultSchemaClassName, "" + id}
				);
			// The site must be committed before the ROOT virtual dir can be created beneath it.
			webEntry.CommitChanges();

			IIsWebServer webServer = new IIsWebServer(webEntry);
			IIsWebVirtualDir rootVirtual = IIsWebVirtualDir.Create(webEntry, "ROOT", rootFolderPath);
			rootVirtual.CreateApplication(ApplicationRunningMode.InProcess);
			rootVirtual.AppIsolated = (int) ApplicationRunningMode.Pooled;
			rootVirtual.AuthFlags = 5;
			rootVirtual.DirBrowseFlags = 1073741886;
			// 513 = 1+512 = Read+ScriptSourceAccess
			rootVirtual.AccessFlags = 513;
			rootVirtual.AppFriendlyName = "Default application";
			// The created root is cached so RootVirtualDir does not bind a second object to the
			// same entry.
			webServer._rootVirtualDir = rootVirtual;

			return webServer;
		}
	}
	
	/// <summary>
	/// An object of this type represents the root folder in the hierachy for the
	/// web service.
	/// </summary>
	/// <remarks>
	/// Uses the directory service.
	/// </remarks>
	public class IIsWebService : IIsDirectoryEntry
	{
		/// <summary>
		/// The default schema class name in the directory for a IIsWebService
		/// </summary>
		public const string DefaultSchemaClassName = "IIsWebService";

		private string _serverName;
		/// <summary>
		/// The name of the server.
		/// </summary>
		/// <value>To make it work locally use a dot (".") as server name.</value>
		public string ServerName
		{
			get { return _serverName; }
		}

		/// <summary>
		/// Create a new IIsWebService object that represents the root web directory
		/// of the web server specified.
		/// </summary>
		/// <param name="serverName">The name of the server.
		/// <remarks>
		/// To access the local computer use a dot (e.g. ".") for server name.
		/// </remarks>
		/// </param>
		public IIsWebService(string serverName) : base("IIS://" + serverName + "/W3SVC")
		{
			_serverName = serverName;
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="de"></param>
		public IIsWebService(DirectoryEntry de) : base(de)
		{}

		private IIsWebServer[] _webServers = null;

		/// <summary>
		/// An array containing web servers.
		/// </summary>
		public IIsWebServer[] WebServers
		{
			get
			{
				if (_webServers == null)
				{
					ArrayList al = new ArrayList();
					// Only children whose schema class is IIsWebServer are kept, compared
					// case-insensitively.
					foreach (DirectoryEntry de in this.Children)
					{
						if (de.SchemaClassName.ToLower() == IIsWebServer.DefaultSchemaClassName.ToLower())
						{
							try
							{
								IIsWebServer tempServer = new IIsWebServer(de);
								al.Add(tempServer);
								// Reading ServerComment here forces the properties to load so a
								// failing entry would be caught and skipped; ServerComment itself
								// swallows most errors.
								string sc = tempServer.ServerComment;
							}
							catch
							{}
						}
					}
					// The list is cached until set to null, as CreateNewSite and Delete do.
					_webServers = new IIsWebServer[al.Count];
					for (int i = 0; i < al.Count; i++)
					{
						_webServers[i] = (IIsWebServer) al[i];
					}
				}
				return _webServers;
			}
			set
			{
				_webServers = value;
			}
		}


		/// <summary>
		/// Returns the next availble id of the webserver
		/// </summary>
		/// <remarks>
		/// The id is the name of the webServer 
		/// </remarks>
		private int NextId
		{
			get
			{
				// One more than the highest existing id, and at least 1; with sites 1 and 3 it
				// returns 4, so gaps are never refilled.
				int maxId = 1;
				foreach (IIsWebServer ws in WebServers)
				{
					maxId = System.Math.Max(maxId, ws.Id+1);
				}
				return maxId;
			}
		}


		/// <summary>
		/// Creates a new Web Site
		/// </summary>
		/// <param name="serverComment"></param>
		/// <param name="serverBinding"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public IIsWebServer CreateNewSite(string serverComment, ServerBinding serverBinding, string path)
		{
			if (!System.IO.Directory.Exists(path))
				throw new System.IO.DirectoryNotFoundException("path not found:\n" + path);
			
			// Bindings are added after creation, and each Add commits at once.
			IIsWebServer webServer = IIsWebServer.Create(this, this.NextId, path);
			webServer.ServerComment = serverComment;
			webServer.ServerBindings.Add(serverBinding);
			// Cleared so the next WebServers read includes the new site.
			this._webServers = null;
			return webServer;
		}


		/// <summary>
		/// Removes a web service
		/// </summary>
		/// <param name="ws"></param>
		public void Delete(IIsWebServer ws)
		{
			// The removed server is disposed, then every cached server is disposed and the cache
			// dropped, so old IIsWebServer references from WebServers must not be used afterwards.
			this.Children.Remove(ws.DirectoryEntry);
			ws.Dispose();
			this.CommitChanges();
			if (this._webServers != null)
			{
				for (int i = 0; i < this._webServers.Length; i++)
				{
					this._webServers[i].Dispose();
				}
			}
			_webServers = null;
		}


		/// <summary>
		/// A IIsWebServer by its Id
		/// </summary>
		/// <remarks>
		/// The id is the name of the webServer 
		/// </remarks>
		/// <param name="id"></param>
		/// <returns></returns>
		public IIsWebServer GetWebServerById(int id)
		{
			// No check is made that the id exists; a missing site only fails when the entry is
			// first used.
			return new IIsWebServer(new DirectoryEntry(Path + "/" + id));
		}


		/// <summary>
		/// Stop all running webservers.
		/// </summary>

		public void StopAllWebservers()
		{
			foreach(IIsWebServer webServer in WebServers)
			{
				if (webServer.ServerState != ServerStates.Stopped)
				{
					webServer.Stop();
				}
			}
		}
	}

	/// <summary>
	/// A virtual directory in an IIS directory.
	/// </summary>
	/// <remarks>
	/// Uses the directory service.
	/// </remarks>
	public class IIsWebVirtualDir : IIsWebFolder
	{
		/// <summary>
		/// The default schema class name in the directory for a IIsWebVirtualDir
		/// </summary>
		public const string DefaultSchemaClassName = "IIsWebVirtualDir";

		/// <summary>
		/// The physical path that occures in the property Path for the entry.
		/// </summary>
		public string RootPath
		{
			get
			{
				PropertyValueCollection pvColl = this.Properties["Path"];
				if (pvColl != null && pvColl.Value != null)
					return pvColl.Value.ToString();
				return null;
			}
			set
			{
				this.Properties["Path"].Value = value;
				this.CommitChanges();
			}
		}

		/// <summary>
		/// The name of last directory in <see cref="RootPath"/>.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string RootPathName
		{
			get
			{
				string path = this.RootPath;
				if (path != null)
				{
					// Trailing backslashes are stripped first, so "C:\web\site\" gives "site"; a
					// path with no backslash is returned whole.
					while (path.EndsWith("\\"))
						path = path.Substring(0, path.Length - 1);
					int pos = path.LastIndexOf("\\");
					path = path.Substring(pos + 1);
				}
				return path;
			}
		}

		/// <summary>
		/// The sub virtual directories in this virtual directory (down one hierarchy step only).
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IIsWebVirtualDir[] VirtualDirectories
		{
			get
			{
				// Cached until Refresh is called; only direct children of class IIsWebVirtualDir
				// are listed and failing ones are skipped.
				if (_virtualDirectories == null)
				{
					ArrayList al = new ArrayList();
					foreach (DirectoryEntry de in this.Children)
					{
						if (de.SchemaClassName.ToLower() == DefaultSchemaClassName.ToLower())
						{
							try
							{
								IIsWebVirtualDir tempDir = new IIsWebVirtualDir(de);
								al.Add(tempDir);
							}
							catch
							{}
						}
					}
					_virtualDirectories = (IIsWebVirtualDir[]) al.ToArray(typeof(IIsWebVirtualDir));
				}
				return _virtualDirectories;
			}
		}

		private IIsWebVirtualDir[] _virtualDirectories = null;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="virtualDir"></param>
		public IIsWebVirtualDir(DirectoryEntry virtualDir) : base(virtualDir)
		{}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="path"></param>
		public IIsWebVirtualDir(string path) : base(path)
		{}

		/// <summary>
		/// Static method for creating a virtual dir.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static IIsWebVirtualDir Create(DirectoryEntry parent, string name, string path)
		{
			DirectoryEntry newVDir = (DirectoryEntry) parent.Invoke("Create", new object[] 
				{DefaultSchemaClassName, name}
				);
			// The entry is committed before RootPath is set, and setting RootPath commits a second
			// time.
			newVDir.CommitChanges();
			IIsWebVirtualDir virtualDir = new IIsWebVirtualDir(newVDir);
			virtualDir.RootPath = path;
			return virtualDir;
		}

		/// <summary>
		/// Deletes a virtual dir including its entire tree
		/// </summary>
		/// <param name="vdir"></param>
		public static void Delete(IIsWebVirtualDir vdir)
		{
			// A site's root virtual dir has a server as parent, so this refuses to delete it.
			if (! (vdir.Parent is IIsWebVirtualDir) )
			{
				throw new ArgumentException("Can't remove a virtual dir that hasn't a virtual dir as parent");
			}
			// DeleteTree removes the entry and everything below it.
			vdir.DirectoryEntry.DeleteTree();
		}

		/// <summary>
		/// Refreshs the virtual dir object 
		/// so new virtual dirs will be read in from the directory service
		/// </summary>
		public void Refresh()
		{
			this._virtualDirectories = null;
		}
	}
	#endregion


	#region Non-serializable server bindings classes

	/// <summary>
	/// Represents a ip-port-hostname combination that a web server must respond to.
	/// </summary>
	public class ServerBinding
	{
		/// <summary>
		/// An viable IP address.
		/// </summary>
		/// <remarks>If value is null no matter which IP.</remarks>
		public IPAddress IP = null;
		/// <summary>
		/// A viable port.
		/// </summary>
		[CLSCompliant(false)]
		public ushort Port = 80;
		/// <summary>
		/// A viable host header.
		/// </summary>
		/// <remarks>If value is null no matter which host header.</remarks>
		public string HostName = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ip">Valid ip address or null for any ip or unmanaged ip</param>
		/// <param name="port">Valid managed or unamanged port</param>
		/// <param name="hostName">Valid host name or null for any or unmanaged host name</param>
		[CLSCompliant(false)]
		public ServerBinding(IPAddress ip, ushort port, string hostName)
		{
			IP = ip;
			Port = port;
			HostName = hostName;
		}

		/// <summary>
		/// Simile to value of property ServerBinding
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Produces "ip:port:host" with empty parts for null, e.g. ":80:" for any address on
			// port 80 with no host header.
			return (this.IP == null ? "" : this.IP.ToString())
				+ ":" + this.Port
				+ ":" + (this.HostName == null ? "" : this.HostName);
		}

		/// <summary>
		/// Parse from the value of property ServerBinding
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static ServerBinding Parse(string str)
		{
			// Null input gives a binding on any address, port 80, no host; an empty first part
			// leaves the IP null.
			string[] split = (str == null ? null : str.Split(':'));
			IPAddress ip = null;
			ushort port = 80;
			string hostName = null;
			if (split != null)
			{
				if (split.Length > 0)
				{
					if (split[0].Length > 0)
						ip = IPAddress.Parse(split[0]);
				}
				if (split.Length > 1)
					port = UInt16.Parse(split[1]);
				// Only the third part becomes the host name; anything after a further colon is
				// dropped.
				if (split.Length > 2)
					hostName = split[2];
				
			}
			return new ServerBinding(ip, port, hostName);
		}
}
	
	/// <summary>
	/// A collection of <see cref="ServerBinding"/> bindings.
	/// </summary>
	public class ServerBindingList : System.Collections.CollectionBase
	{
		/// <summary>
		/// Simple indexer.
		/// </summary>
		public ServerBinding this[int i]
		{
			get { return (ServerBinding) base.List[i]; }
			set
			{
				base.List[i] = value;
				this.UpdateToWebServer();
			}
		}


		private IIsWebServer _webServer;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="webServer"></param>
		public ServerBindingList(IIsWebServer webServer)
		{
			_webServer = webServer;
			this.UpdateFromWebServer();
		}

		/// <summary>
		/// Add a <see cref="ServerBinding"/> to the collection.
		/// </summary>
		/// <param name="serverBinding">The binding to add.</param>
		/// <returns>Returns the position in the collection.</returns>
		public int Add(ServerBinding serverBinding)
		{
			// Every change rewrites the whole ServerBindings property from the list and commits
			// it.
			int ret = base.List.Add(serverBinding);
			this.UpdateToWebServer();
			return ret;
		}

		/// <summary>
		/// Removes an item from the list.
		/// </summary>
		/// <param name="serverBinding">The item to remove</param>
		public void Remove(ServerBinding serverBinding)
		{
			base.List.Remove(serverBinding);
			this.UpdateToWebServer();
		}

		/// <summary>
		/// Get the index for a specific item.
		/// </summary>
		/// <param name="serverBinding">The item to find.</param>
		/// <returns>Index in list or -1 if not present</returns>
		public int GetIndex(ServerBinding serverBinding)
		{
			for (int i = 0; i < base.Count; i++)
			{
				// Compares by reference, so an equal-looking binding that is a different object is
				// not found.
				if (this[i] == serverBinding)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Insert a new instance to the list.
		/// </summary>
		/// <param name="index">The index to put the instance at.</param>
		/// <param name="serverBinding">The instance to insert.</param>
		public void Insert(int index, ServerBinding serverBinding)
		{
			base.List.Insert(index, serverBinding);
			this.UpdateToWebServer();
		}


		private void UpdateToWebServer()
		{
			PropertyValueCollection pvColl = this._webServer.DirectoryEntry.Properties["ServerBindings"];
			// The stored values are cleared and refilled in list order, so the first entry stays
			// the default binding.
			pvColl.Clear();
			for (int i = 0; i < this.Count; i++)
			{
				pvColl.Add(this[i].ToString());
			}
			this._webServer.DirectoryEntry.CommitChanges();
		}

		private void UpdateFromWebServer()
		{
			this.Clear();
			PropertyValueCollection pvColl = null;
			try
			{
				pvColl = this._webServer.DirectoryEntry.Properties["ServerBindings"];
			}
			catch (Exception)
			{
			}
			if (pvColl == null)
				return;
			for (int i = 0; i < pvColl.Count; i++)
			{
				ServerBinding serverBinding = ServerBinding.Parse(pvColl[i].ToString());
				// Adds to InnerList so loading from the server neither runs the validators nor
				// writes back.
				this.InnerList.Add(serverBinding);
			}
		}

		/// <summary>
		/// Simple validator
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsert(int index, object value)
		{
			if (!(value is ServerBinding))
				throw new ArgumentException("value must be of type ServerBinding.", "value");
		}

		/// <summary>
		/// Simple validator
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemove(int index, object value)
		{
			if (!(value is ServerBinding))
				throw new ArgumentException("value must be of type ServerBinding.", "value");
		}

		/// <summary>
		/// Simple validator
		/// </summary>
		/// <param name="index"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is ServerBinding))
				throw new ArgumentException("newValue must be of type ServerBinding.", "newValue");
		}

		/// <summary>
		/// Simple validator
		/// </summary>
		/// <param name="value"></param>
		protected override void OnValidate(object value)
		{
			if (!(value is ServerBinding))
				throw new ArgumentException("value must be of type ServerBinding.");
		}
	}
	#endregion
}
