// Stand-in for the IIS metabase as System.DirectoryServices reaches it through the "IIS://" ADSI
// provider, which Mono lacks. It replaces only the members that the library's IIs classes call, and
// keeps the metabase in one XML file: the appSettings key "IIsMetabase" gives its path (relative
// paths start at the program's folder). The file's root element is the W3SVC web service; each
// <entry name=".." class=".."> below it is a site, folder or virtual directory, and each
// <property name="..">value</property> one value of a property.
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
	public class DirectoryEntry : IDisposable
	{
		private static XmlDocument _metabase;
		private static string _metabasePath;
		private readonly string _path;

		public DirectoryEntry(string path)
		{
			_path = path;
		}

		private static XmlDocument Metabase
		{
			get
			{
				if (_metabase == null)
				{
					_metabasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["IIsMetabase"] ?? "metabase.xml");
					XmlDocument doc = new XmlDocument();
					doc.Load(_metabasePath);
					_metabase = doc;
				}
				return _metabase;
			}
		}

		/// <summary>
		/// The entry's element, or null when the metabase has none at this path.
		/// </summary>
		internal XmlElement Element
		{
			get
			{
				string[] parts = _path.Substring(_path.IndexOf("//") + 2).Split('/');
				XmlElement element = Metabase.DocumentElement;
				// parts[0] is the server and parts[1] the service, which is the root element.
				for (int i = 2; i < parts.Length && element != null; i++)
					element = FindChild(element, parts[i]);
				return element;
			}
		}

		/// <summary>
		/// The entry's element; a path that is not in the metabase throws, as a bind does.
		/// </summary>
		private XmlElement BoundElement
		{
			get
			{
				XmlElement element = Element;
				if (element == null)
					throw NotInMetabase(_path);
				return element;
			}
		}

		internal static COMException NotInMetabase(string path)
		{
			return new COMException("The path " + path + " is not in the metabase.", unchecked((int) 0x80070003));
		}

		internal static XmlElement FindChild(XmlElement parent, string name)
		{
			foreach (XmlElement child in parent.SelectNodes("entry"))
			{
				if (string.Compare(child.GetAttribute("name"), name, true) == 0)
					return child;
			}
			return null;
		}

		public string Path
		{
			get { return _path; }
		}

		public string Name
		{
			get
			{
				XmlElement element = BoundElement;
				return element == Metabase.DocumentElement ? "W3SVC" : element.GetAttribute("name");
			}
		}

		public string SchemaClassName
		{
			get
			{
				XmlElement element = BoundElement;
				return element == Metabase.DocumentElement ? "IIsWebService" : element.GetAttribute("class");
			}
		}

		public DirectoryEntry Parent
		{
			get { return new DirectoryEntry(_path.Substring(0, _path.LastIndexOf('/'))); }
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(this, BoundElement); }
		}

		public PropertyCollection Properties
		{
			get { return new PropertyCollection(BoundElement); }
		}

		/// <summary>
		/// Writes the metabase file.
		/// </summary>
		public void CommitChanges()
		{
			lock (Metabase)
			{
				Metabase.Save(_metabasePath);
			}
		}

		/// <summary>
		/// Throws when the entry is not in the metabase, as a bind does.
		/// </summary>
		public void RefreshCache()
		{
			if (Element == null)
				throw NotInMetabase(_path);
		}

		/// <summary>
		/// The ADSI methods of the IIS classes: Create(class, name), AppCreate2(mode) and
		/// Start, Stop, Pause and Continue.
		/// </summary>
		public object Invoke(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "Create":
					return Children.Add((string) args[1], (string) args[0]);
				case "AppCreate2":
					Properties["AppRoot"].Value = "/LM" + _path.Substring(_path.IndexOf('/', _path.IndexOf("//") + 2));
					Properties["AppIsolated"].Value = args[0];
					CommitChanges();
					return null;
				case "Start":
				case "Continue":
					return SetState(2);
				case "Stop":
					return SetState(4);
				case "Pause":
					return SetState(6);
			}
			throw new NotSupportedException("The metabase stand-in has no method " + methodName + ".");
		}

		private object SetState(int state)
		{
			Properties["ServerState"].Value = state;
			CommitChanges();
			return null;
		}

		/// <summary>
		/// Removes the entry and all below it from the metabase file.
		/// </summary>
		public void DeleteTree()
		{
			XmlElement element = BoundElement;
			element.ParentNode.RemoveChild(element);
			CommitChanges();
		}

		public void Close()
		{
		}

		public void Dispose()
		{
		}
	}

	public class DirectoryEntries : IEnumerable
	{
		private readonly DirectoryEntry _parent;
		private readonly XmlElement _element;

		internal DirectoryEntries(DirectoryEntry parent, XmlElement element)
		{
			_parent = parent;
			_element = element;
		}

		/// <summary>
		/// A new entry; it is written to the file by the next CommitChanges.
		/// </summary>
		public DirectoryEntry Add(string name, string schemaClassName)
		{
			XmlElement child = _element.OwnerDocument.CreateElement("entry");
			child.SetAttribute("name", name);
			child.SetAttribute("class", schemaClassName);
			_element.AppendChild(child);
			return new DirectoryEntry(_parent.Path + "/" + name);
		}

		public DirectoryEntry Find(string name)
		{
			if (DirectoryEntry.FindChild(_element, name) == null)
				throw DirectoryEntry.NotInMetabase(_parent.Path + "/" + name);
			return new DirectoryEntry(_parent.Path + "/" + name);
		}

		public void Remove(DirectoryEntry entry)
		{
			_element.RemoveChild(entry.Element);
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList children = new ArrayList();
			foreach (XmlElement child in _element.SelectNodes("entry"))
				children.Add(new DirectoryEntry(_parent.Path + "/" + child.GetAttribute("name")));
			return children.GetEnumerator();
		}
	}

	public class PropertyCollection
	{
		private readonly XmlElement _element;

		internal PropertyCollection(XmlElement element)
		{
			_element = element;
		}

		public PropertyValueCollection this[string propertyName]
		{
			get { return new PropertyValueCollection(_element, propertyName); }
		}
	}

	/// <summary>
	/// The values of one property: one property element a value.
	/// </summary>
	public class PropertyValueCollection
	{
		private readonly XmlElement _element;
		private readonly string _name;

		internal PropertyValueCollection(XmlElement element, string name)
		{
			_element = element;
			_name = name;
		}

		private XmlNodeList Nodes
		{
			get { return _element.SelectNodes("property[@name='" + _name + "']"); }
		}

		public int Count
		{
			get { return Nodes.Count; }
		}

		public object this[int index]
		{
			get { return Nodes[index].InnerText; }
		}

		/// <summary>
		/// The first value, or null; setting it replaces all values.
		/// </summary>
		public object Value
		{
			get { return Count == 0 ? null : this[0]; }
			set
			{
				Clear();
				if (value != null)
					Add(value);
			}
		}

		public int Add(object value)
		{
			XmlElement property = _element.OwnerDocument.CreateElement("property");
			property.SetAttribute("name", _name);
			property.InnerText = value.ToString();
			_element.InsertBefore(property, _element.SelectSingleNode("entry"));
			return Count - 1;
		}

		public void Clear()
		{
			foreach (XmlNode node in Nodes)
				_element.RemoveChild(node);
		}
	}
}
