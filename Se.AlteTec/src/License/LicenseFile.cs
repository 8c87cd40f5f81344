using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using Se.AlteTec.IO;

namespace Se.AlteTec.License
{
	/// <summary> A file containing one or more <see cref="LicenseData"/> </summary>
	public class LicenseFile
	{		
		private LicenseDataList Licenses = new LicenseDataList();
		
		/// <summary> Gets a license by name</summary>
		public LicenseData this[string licenseName]
		{
			get 
			{ 
				// Returns the first match by exact, case-sensitive name, or null.
				foreach (LicenseData license in Licenses)
					if (license.Name == licenseName) return license;
				return null;
			}
		}

		[XmlElement("Licenses")]
		public LicenseDataList XMLLicenses
		{
			get { return Licenses; }
			set { Licenses = value; }
		}

		private static XmlSerializer Serializer
		{
			get 
			{
				if (_serializer == null)	
					_serializer = new XmlSerializer(typeof(LicenseFile), RestrictionList.XmlAttributeOverrides);
				return _serializer;
			}			
		}

		private static XmlSerializer _serializer = null;		
		
		public static LicenseFile GetFromXmlFile(string path)
		{
			FileStream fs = null;
			try
			{
				Encoding encoding = IOUtil.GetTextFileEncoding(path);
				fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				return Load(fs, encoding);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}		

		public static LicenseFile Load(System.IO.Stream stream, Encoding encoding)
		{
			XmlTextReader reader = null;

			try 
			{
				// Without an explicit encoding, or for UTF-16, the reader detects the encoding
				// itself.
				if (encoding == null || encoding == Encoding.Unicode)
				{
					reader = new XmlTextReader(stream);
				}
				else
				{
					XmlParserContext context = new XmlParserContext(null, null, "", XmlSpace.Default, encoding);
					reader = new XmlTextReader(stream, XmlNodeType.Document, context);
				}
				// A null XmlResolver stops external entities and DTDs from being fetched while
				// loading.
				reader.XmlResolver = null;
				return (LicenseFile) Serializer.Deserialize(reader);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary> Saves the license file to an xml format</summary>
		public void SaveToXmlFile(string path)
		{
			XmlTextWriter writer = null;

			try 
			{
				FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write);
				// Closing the writer also closes the file stream.
				writer = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
				Serializer.Serialize(writer, this);
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
		}		

		/// <summary>
		/// Saves the license to an xml string
		/// </summary>
		public string SaveToXmlString()
		{
			StringWriter sw = new StringWriter();
			XmlWriter writer = new XmlTextWriter(sw);
			Serializer.Serialize(writer, this);
			writer.Close();
			return sw.ToString();
		}

		/// <summary> Adds a license to the collection. If there is a license with 
		/// the same name the license is overwritten </summary>
		public void SetLicense(LicenseData license)
		{			
			//delete all previous licenses with the same name
			for (int i=0; i<Licenses.Count; i++)
			{
				// The index is stepped back after a removal so the item that slides into that slot
				// is still checked.
				LicenseData currentLicense = Licenses[i];
				if (currentLicense.Name == license.Name)
				{
					Licenses.Remove(currentLicense);
					i--;
				}
			}

			Licenses.Add(license);
		}
	}
}
