/*
 * Holds an ordered list of Restriction objects and turns it into an XML string and back. The items
 * live in an ArrayList exposed as InnerList, and the indexer, Count, Add, Remove, Insert and Clear
 * all work on it. SaveXml and LoadXml share one static XmlSerializer, built lazily from static
 * overrides that tell it which restriction subclasses may appear in that list.
 */
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Se.AlteTec.License {
	public class RestrictionList {
		private ArrayList _innerList;
		private static XmlAttributeOverrides _xmlAttributeOverrides = null;
		private static XmlSerializer _serializer = null;

		/// <summary>
		/// Maps each of the six restriction subclasses to its own element name on InnerList. An
		/// item of any other type in the list cannot be written by SaveXml or read by LoadXml.
		/// </summary>
		internal static XmlAttributeOverrides XmlAttributeOverrides {
			get {
				if (_xmlAttributeOverrides == null) {
					XmlAttributes attributes = new XmlAttributes();
					attributes.XmlElements.Add(
						new XmlElementAttribute("IPAddressRestriction",
						                        typeof (Se.AlteTec.License.RestrictionTypes.IPAddressRestriction)));
					attributes.XmlElements.Add(
						new XmlElementAttribute("MACRestriction", typeof (Se.AlteTec.License.RestrictionTypes.MACRestriction)));
					attributes.XmlElements.Add(
						new XmlElementAttribute("ValidToRestriction",
						                        typeof (Se.AlteTec.License.RestrictionTypes.ValidToRestriction)));
					attributes.XmlElements.Add(
						new XmlElementAttribute("DomainRestriction",
						                        typeof (Se.AlteTec.License.RestrictionTypes.DomainRestriction)));
					attributes.XmlElements.Add(
						new XmlElementAttribute("DeveloperRestriction",
						                        typeof (Se.AlteTec.License.RestrictionTypes.DeveloperRestriction)));
					attributes.XmlElements.Add(
						new XmlElementAttribute("DemoRestriction", typeof (Se.AlteTec.License.RestrictionTypes.DemoRestriction)));
					_xmlAttributeOverrides = new XmlAttributeOverrides();
					_xmlAttributeOverrides.Add(typeof (RestrictionList), "InnerList", attributes);
				}
				return _xmlAttributeOverrides;
			}
		}

		/// <summary>
		/// Built once and reused by every SaveXml and LoadXml call.
		/// </summary>
		private static XmlSerializer Serializer {
			get {
				if (_serializer == null) {
					_serializer = new XmlSerializer(typeof (RestrictionList), XmlAttributeOverrides);
				}
				return _serializer;
			}
		}

		/// <summary>
		/// Left out of the XML so that only InnerList carries the items.
		/// </summary>
		[XmlIgnore]
		public Restriction this[int i] {
			get { return (Restriction) InnerList[i]; }
			set { InnerList[i] = value; }
		}

		[XmlIgnore]
		public int Count {
			get { return InnerList.Count; }
		}

		/// <summary>
		/// XmlSerializer fills this get-only collection by adding to it, so it is created on first
		/// use and is never null.
		/// </summary>
		public ArrayList InnerList {
			get {
				if (_innerList == null) {
					_innerList = new ArrayList();
				}
				return _innerList;
			}
		}

		public void Add(Restriction restriction) {
			InnerList.Add(restriction);
		}

		public void Remove(Restriction restriction) {
			InnerList.Remove(restriction);
		}

		public void Insert(int index, Restriction restriction) {
			InnerList.Insert(index, restriction);
		}

		public string SaveXml() {
			StringWriter stream = new StringWriter();
			XmlWriter writer = new XmlTextWriter(stream);
			Serializer.Serialize(writer, this);
			writer.Close();
			return stream.ToString();
		}

		public static RestrictionList LoadXml(string xml) {
			StringReader stream = new StringReader(xml);
			XmlTextReader reader = new XmlTextReader(stream);
			// Stops the input from pulling in external resources or a DTD while it is read.
			reader.XmlResolver = null;
			reader.DtdProcessing = DtdProcessing.Prohibit;
			// Malformed XML makes Deserialize throw, so the reader is not closed in that case.
			RestrictionList loadedInstance = Serializer.Deserialize(reader) as RestrictionList;
			reader.Close();
			return loadedInstance;
		}

		public void Clear() {
			InnerList.Clear();
		}
	}
}
