using System;
using System.DirectoryServices;
using System.ComponentModel;


namespace Se.AlteTec.DirectoryServices.IIs
{
    /// <summary>
    /// Represents a directory-entry in IIs
    /// </summary>
    public class IIsDirectoryEntry : IDisposable
	{
		/// <summary>
		/// Owned by this wrapper; Dispose() closes it. Wrappers built by GetIIsDirectoryEntry share
		/// the entry passed in.
		/// </summary>
		private DirectoryEntry	_directoryEntry	= null;
		private IIsDirectoryEntry	_parent			= null;


		/// <summary>
        /// Gets the <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object
		/// </summary>
		[
		Category("Information")
		] 
		public DirectoryEntry DirectoryEntry
		{
			get 
			{
				return _directoryEntry;
			}
		}


		/// <summary>
        /// Gets the children <see cref="System.DirectoryServices.DirectoryEntries">DirectoryEntries</see> of the <see cref="DirectoryEntry"/> object
		/// </summary>
		protected DirectoryEntries Children
		{
			get 
			{
				return _directoryEntry.Children;
			} 
		}

		protected PropertyCollection Properties
		{
			get 
			{ 
				return _directoryEntry.Properties;
			}
		}

		/// <summary>
        /// Gets the <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object of the parent
		/// </summary>
		[
		Browsable(false)
		]
		public IIsDirectoryEntry Parent
		{
			get 
			{
				// The parent is built lazily and kept. It is null if the parent's schema class is
				// none of the four recognised classes, and that entry is closed.
				if(_parent == null)
				{
					DirectoryEntry parent = DirectoryEntry.Parent;
					_parent = GetIIsDirectoryEntry(parent);
					if(_parent == null)
						parent.Close();
				}
								
				return _parent;				
			} 
		}


	    /// <summary>
	    /// Gets the name
	    /// </summary>
		[
		Category("Information")
		] 
		public string Name
		{
			get 
			{
				try {
					return _directoryEntry.Name;
				}
				catch {
					// Reading Name can throw when the entry cannot be bound; a fixed text is
					// returned so sorting and display keep working.
					return "No name found";
				}
			}
		}

		/// <summary>
		/// Gets the path
		/// </summary>
		protected string Path
		{
			get 
			{ 
				return _directoryEntry.Path;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IIsDirectoryEntry"/> class with the specified connection
		/// </summary>
		/// <param name="dir">The <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object that represents the LDAP entry.</param>
		public IIsDirectoryEntry(DirectoryEntry dir)
		{
			if (dir == null)
				throw new ArgumentNullException("dir");

			_directoryEntry = dir;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IIsDirectoryEntry"/> class with the specified connection
		/// and creates an instance of a <see cref="System.DirectoryServices.DirectoryEntry">DirectoryEntry</see> object with the specified connection.
		/// </summary>
		/// <param name="path">The path to the DirectoryEntry object.</param>
		public IIsDirectoryEntry(string path) : this(new DirectoryEntry(path))
		{	
			
		}


		/// <summary>
        /// Returns the corresponding IIsClass for the given <paramref name="de"/> otherwise nothing. No checking of Schema class is done.
		/// </summary>
        /// <param name="de">An IIs directory entry.</param>
		/// <returns></returns>
		public static IIsDirectoryEntry GetIIsDirectoryEntry(DirectoryEntry de)
		{
			return GetIIsDirectoryEntry(de, null);
		}

		/// <summary>
		/// Returns the corresponding IIsClass for the given <paramref name="de"/> otherwise nothing. No checking of Schema class is done.
		/// </summary>
        /// <param name="de">An IIs directory entry.</param>
        /// <param name="typeFilter">A Type object, usually from the IIs namespace.</param>
		/// <returns></returns>
		public static IIsDirectoryEntry GetIIsDirectoryEntry(DirectoryEntry de, Type typeFilter)
		{
			IIsDirectoryEntry child = null;

			// Matching is case-insensitive. An unrecognised class returns null, not a plain
			// wrapper.
			if (de.SchemaClassName != null)
			{
				if(string.Compare(de.SchemaClassName, "IIsWebDirectory", true) == 0)
					child = new IIsWebDirectory(de);
				else if (string.Compare(de.SchemaClassName, "IIsWebServer", true) == 0)
					child = new IIsWebServer(de);
				else if (string.Compare(de.SchemaClassName, "IIsWebService", true) == 0)
					child = new IIsWebService(de);
				else if (string.Compare(de.SchemaClassName, "IIsWebVirtualDir", true) == 0)
					child = new IIsWebVirtualDir(de);
			}

			// The filter drops wrappers that are not of the requested type, such as a web server
			// when folders are requested.
			if (typeFilter != null && child != null &&
				! typeFilter.IsAssignableFrom(child.GetType())) 
				child = null;

			return child;
		}

		/// <summary>
		/// Commits changes of the current <see cref="DirectoryEntry"/>.
		/// </summary>
		protected void CommitChanges()
		{
			_directoryEntry.CommitChanges();		
		}


        /// <summary>
        /// Invokes the specified method
        /// </summary>
        /// <param name="methodName">The name of the method to invoke</param>
        /// <param name="args">An array of objects containing the parameters to pass to the method</param>
        /// <returns>An object indicating the result of the invocation.</returns>
        protected object Invoke(string methodName, params object[] args)
        {
            return _directoryEntry.Invoke(methodName, args);
        }

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        public virtual void Dispose()
        {
            _directoryEntry.Close();
            _directoryEntry.Dispose();
            if (_parent != null)
                _parent.Dispose();
        }

        /// <summary>
        /// Releases the directory entries properties and values in the local property cache of the object.
        /// </summary>
        /// <remarks>The cache is dump to avoid conflict. However, you will have to re-query the directory to access any property values.</remarks>
        protected void RefreshCache()
        {
            // Potential conflict as UI displays old data. Dump cache, and requery
            _directoryEntry.RefreshCache();
        }

        #region Nested classes & enums

        /// <summary>
        /// Helper class for sorting directory entries
        /// </summary>
        public class AlphabeticComparer : System.Collections.IComparer
        {
            private static IIsDirectoryEntry.AlphabeticComparer _instance;
            private static object _instanceLock = new Object();

            /// <summary>
            /// The shared instance
            /// </summary>
            public static IIsDirectoryEntry.AlphabeticComparer Instance
            {
                get
                {
                    // Double-checked locking creates the comparer once even under concurrent first
                    // use.
                    if (_instance == null)
                    {
                        lock (_instanceLock)
                        {
                            if (_instance == null)
                            {
                                _instance = new IIsDirectoryEntry.AlphabeticComparer();
                            }
                        }
                    }
                    return _instance;
                }
            }


            #region IComparer Members

            /// <summary>
            /// Compare two obects using alphabetic order
            /// </summary>
            /// <param name="x">X value</param>
            /// <param name="y">Y value</param>
            /// <returns>Comparison result</returns>
            /// <seealso cref="IIsDirectoryEntry.AlphabeticComparer.Compare">Type specific implementation</seealso>
            public int Compare(object x, object y)
            {
                return Compare(x as IIsDirectoryEntry, y as IIsDirectoryEntry);
            }

            /// <summary>
            /// Compare two objects using alphabetic order
            /// </summary>
            /// <param name="x">X value</param>
            /// <param name="y">Y value</param>
            /// <returns>Comparison result</returns>
            public int Compare(IIsDirectoryEntry x, IIsDirectoryEntry y)
            {
                //Nulls go to the top!
                if (x == null && y == null)
                    return 0;
                // Null entries sort before all others; names compare case-insensitively.
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                return string.Compare(x.Name, y.Name, true);
            }

            #endregion


            /// <summary>
            /// Initializes a new comparer
            /// </summary>
            public AlphabeticComparer()
            {
            }
        }

        #endregion
	}
}
