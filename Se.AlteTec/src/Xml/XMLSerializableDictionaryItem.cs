/*
 * Holds one key/value pair, written out as the "key" and "value" XML attributes.
 */
using System.Xml.Serialization;

namespace Se.AlteTec.Xml
{
	public class XMLSerializableDictionaryItem
	{
		public XMLSerializableDictionaryItem()
		{
		}
		public XMLSerializableDictionaryItem(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}
		[XmlAttribute("key")]
		public string		Key;
		[XmlAttribute("value")]
		public string		Value;
	}
}
