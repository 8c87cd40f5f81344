using System.IO;
using System.Xml;
using Se.AlteTec.Xml;

namespace Se.AlteTec.Installation
{
	/// <summary>
	/// Reads and changes the web.config of a folder. Each call loads the file as it is then, and
	/// each change is saved at once; a folder without web.config reads as an empty configuration.
	/// </summary>
	public class WebConfigurationUtil
	{
		private readonly string _path;

		public WebConfigurationUtil(string folder)
		{
			_path = Path.Combine(folder, "web.config");
		}

		private XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			if (File.Exists(_path))
				doc.Load(_path);
			else
				doc.LoadXml("<configuration></configuration>");
			return doc;
		}

		/// <summary>
		/// The value of appSettings/add[@key], or null when the key is absent.
		/// </summary>
		public string GetApplicationSetting(string key)
		{
			XmlElement add = FindApplicationSetting(Load(), key);
			return add == null ? null : add.GetAttribute("value");
		}

		public void SetApplicationSetting(string key, string value)
		{
			XmlDocument doc = Load();
			XmlElement add = FindApplicationSetting(doc, key);
			if (add == null)
			{
				XmlNode appSettings = doc.DocumentElement.SelectSingleNode("appSettings") ?? doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));
				add = (XmlElement) appSettings.AppendChild(doc.CreateElement("add"));
				add.SetAttribute("key", key);
			}
			add.SetAttribute("value", value);
			doc.Save(_path);
		}

		/// <summary>
		/// Merges the children of data into the configuration element (see XmlUtil.MergeXml).
		/// </summary>
		public void MergeXmlData(XmlElement data)
		{
			XmlDocument doc = Load();
			XmlUtil.MergeXml(doc.DocumentElement, data);
			doc.Save(_path);
		}

		private static XmlElement FindApplicationSetting(XmlDocument doc, string key)
		{
			foreach (XmlElement add in doc.DocumentElement.SelectNodes("appSettings/add"))
			{
				if (add.GetAttribute("key") == key)
					return add;
			}
			return null;
		}
	}
}
