using System;
using System.Collections;
using System.DirectoryServices;
using System.ComponentModel;


namespace Se.AlteTec.DirectoryServices.IIs
{

    /// <summary>
    /// Represents a directory entry that is named explicitly as type IIsWebFolder
    /// </summary>
    public class IIsWebFolder : IIsDirectoryEntry
	{
		private IIsWebFolder[]	_webFolders = null;

		private string	_virtualPath = null;
		private string	_physicalPath = null;


		/// <summary>
        /// Gets the children as a list of <see cref="IIsWebFolder">IIsWebFolder</see> objects.
		/// </summary>
		[
		Browsable(false)
		]
		public IIsWebFolder[] WebFolders
		{
			get 
			{ 
				// Built once and cached. Children added later are not seen by this instance.
				if(_webFolders == null)
				{
					// Create cache
					ArrayList items = new ArrayList();

					foreach(DirectoryEntry child in Children)
					{
						// Children that fail to bind or wrap are skipped, so the list may be
						// shorter than Children.
						try 
						{ 
							//Create wrapper based on typeof
							IIsWebFolder helper = 
								(IIsWebFolder)GetIIsDirectoryEntry(child, typeof(IIsWebFolder));

							if (helper != null)
							{
								items.Add(helper);
							}
						}
						catch
						{
							// We don't want to report this exception to the user - it's
							// irrelevant
						}
					}

					_webFolders = (IIsWebFolder[])items.ToArray(typeof(IIsWebFolder));
				}

				return _webFolders;
			}
		}




#region DirectoryEntry Properties

        /// <summary>
        /// Indicates the isolation level of the application mapped to the Web directory or virtual root.
        /// </summary>
		public int AppIsolated
		{
			get
			{
				try { 
					// A missing or non-numeric property reads as 0 instead of throwing.
					return int.Parse(Properties["AppIsolated"].Value.ToString());
				} catch {
					return 0;
				}
			}

			set
			{
				// Each set commits at once, so setting several properties costs one commit per
				// property.
				Properties["AppIsolated"].Value = value;
				CommitChanges();
			}
		}


		/// <summary>
        /// Indicates the Web directory or virtual root's anonymous-access authentication and password synchronization status.
		/// </summary>
		/// <remarks>
		/// A Value of 1 specifies anonymous access.
		/// A value of 2 specifies basic authentication.
		/// A value of 4 specifies NTMLv2 authentication.
		/// </remarks>
		public int AuthFlags
		{
			get 
			{
				try {
					return int.Parse(Properties["AuthFlags"].Value.ToString());
				} catch {
					return 0;
				}
			}

			set
			{
				Properties["AuthFlags"].Value = value;
				CommitChanges();
			}
		}


        /// <summary>
        /// Indicates the directory browsing status of the Web directory or virtual root.
        /// </summary>
		public int DirBrowseFlags
		{
			get 
			{
				try {
					return int.Parse(Properties["DirBrowseFlags"].Value.ToString());
				} catch {
					return 0;
				}
			}

			set
			{
				Properties["DirBrowseFlags"].Value = value;
				CommitChanges();
			}
		}


		/// <summary>
        /// Indicates the access permissions for the Web Directory or virtual root
		/// </summary>
		public int AccessFlags
		{
			get 
			{
				try {
					return int.Parse(Properties["AccessFlags"].Value.ToString());
				} catch {
					return 0;
				}
			}

			set
			{
				Properties["AccessFlags"].Value = value;
				CommitChanges();
			}
		}


        /// <summary>
        /// Indicates an application's friendly name
        /// </summary>
		public string AppFriendlyName
		{
			get 
			{
				try {
					// A missing property reads as null, because .Value.ToString() throws and the
					// catch returns null.
					return Properties["AppFriendlyName"].Value.ToString();
				} catch {
					return null;
				}
			}

			set
			{
				Properties["AppFriendlyName"].Value = value;
				CommitChanges();
			}
		}

        #endregion


        /// <summary>
        /// Gets the virtual path to the directory
        /// </summary>
        [
        Category("Information")
        ]
        public string VirtualPath
        {
            get
            {
                // The path is computed once and cached. It stays null if the parent is neither a
                // web server nor a folder, and is then recomputed on each read.
                if (_virtualPath == null)
                {
                    // Format path
                    if (Parent is IIsWebServer)
                    {
                        // A folder directly under a web server is the site root, so its virtual
                        // path is empty; children then become "/name".
                        _virtualPath = "";
                    }
                    else if (Parent is IIsWebFolder)
                    {
                        IIsWebFolder parent = (IIsWebFolder)Parent;
                        _virtualPath = parent.VirtualPath + "/" + Name;
                    }
                }

                return _virtualPath;
            }
        }


        /// <summary>
        /// Gets the physical path to the directory
        /// </summary>
		/// <value>The Physical path to the directory</value>
		[
		Category("Information")
		] 
		public string PhysicalPath
		{
			get 
			{
				if (_physicalPath == null)
				{
					// Only a virtual directory has its own root path. Ordinary folders append
					// their name to the parent's physical path with a backslash, for example
					// C:\site plus "img" gives C:\site\img.
					if (this is IIsWebVirtualDir)
					{
						IIsWebVirtualDir virDir = (IIsWebVirtualDir)this;
						_physicalPath = virDir.RootPath;
					}
					else
					{
						IIsWebFolder parent = Parent as IIsWebFolder;

						if (parent != null)
						{
							String p = parent.PhysicalPath;
							if (p != null)
							{
								_physicalPath = p + @"\" + Name;
							}
						}
					}
				}
				return _physicalPath;
			}
		}

        #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="IIsWebFolder"/> class with the specified connection
		/// </summary>
		/// <param name="dir">The <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object that represents the LDAP entry.</param>
        public IIsWebFolder(DirectoryEntry dir)
            : base(dir)
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="IIsWebFolder"/> class with the specified connection
		/// and creates an instance of a <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object with the specified connection.
		/// </summary>
		/// <param name="path">The path to the DirectoryEntry object.</param>
		public IIsWebFolder(string path) : base(path)
		{	
			
		}
		#endregion Constructors


        /// <summary>
        /// Creates an application connected to this folder
        /// </summary>
        /// <remarks>No security model</remarks>
        /// <param name="mode">Application running mode (LowProcess, MediumPooled, HighIIsProcess)</param>
        public void CreateApplication(ApplicationRunningMode mode)
        {
            // The mode is passed as its integer value, so the enum values must match the numeric
            // codes that AppCreate2 expects.
            Invoke("AppCreate2", new object[] { (int)mode });
        }
	}
}
