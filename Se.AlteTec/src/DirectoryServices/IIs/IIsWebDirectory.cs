using System.DirectoryServices;


namespace Se.AlteTec.DirectoryServices.IIs
{
	/// <summary>
	/// A Web directory within a Web site is represented by the IIsWebDirectory schema object
	/// </summary>
	/// <remarks>
	/// You can use ADSI preferably from managed code to modify the properties of this
	/// schema class or to set up additional sites or applications.
	/// </remarks>
    public class IIsWebDirectory : IIsWebFolder
	{
		/// <summary>
		/// Schema class name
		/// </summary>
		public const string DefaultSchemaClassName = "IIsWebDirectory";

		/// <summary>
		/// Initializes a new instance of the <see cref="IIsWebDirectory"/> class with the specified connection
		/// and creates an instance of a <see cref="DirectoryEntry"/> object with the specified connection.
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryEntry"/> that owns this folder.</param>
		public IIsWebDirectory(DirectoryEntry dir) : base(dir)
		{	
		}

        /// <summary>
        /// Creates a directory entry as child to the specified parent and name it to the specified folder name.
        /// </summary>
        /// <remarks>
        /// <para>The new object is committed immediately</para>
        /// </remarks>
        /// <param name="parent"></param>
        /// <param name="folderName"></param>
        /// <returns>An <see cref="IIsWebDirectory"/> object.</returns>
        public static IIsWebDirectory Create(DirectoryEntry parent, string folderName)
        {
            // The entry exists only in the local cache until it is committed.
            DirectoryEntry dEntry = parent.Children.Add(folderName, DefaultSchemaClassName);

            // Automatically commit to avoid problems later.
            dEntry.CommitChanges();
            // The entry is committed before wrapping, so the new directory already exists on the
            // server when callers set its properties.
            return new IIsWebDirectory(dEntry);
        }
	}
}
