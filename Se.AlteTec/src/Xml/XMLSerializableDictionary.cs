/*
 * Keeps string key/value pairs as an ordered list of XMLSerializableDictionaryItem objects so the
 * collection can be XML-serialized, while also offering dictionary-style lookup by key. Each
 * lookup scans the list linearly and compares keys through GetInternalKey, so the
 * IgnoreCaseForKeys setting decides matching at every call.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Se.AlteTec.Xml
{
	public class XMLSerializableDictionary : CollectionBase
	{
		private bool		_ignoreCaseForKeys = true;

		public XMLSerializableDictionary()
		{
		}

		public XMLSerializableDictionary(bool ignoreCaseForKeys)
		{
			this._ignoreCaseForKeys = ignoreCaseForKeys;
		}


		[XmlIgnore()]
		public string this[string key]
		{
			get 
			{
				XMLSerializableDictionaryItem item = GetItem(key);
				if( item == null )
					return null;
				else
					return item.Value;
			}
			// Setting an unknown key appends a new item, while a known key only has its Value
			// replaced and keeps the casing of the stored key.
			set 
			{
				XMLSerializableDictionaryItem item = GetItem(key);
				if( item == null )
				{
					item = new XMLSerializableDictionaryItem(key, value);
					List.Add(item);
				}
				else
					item.Value = value;
			}
		}

		public XMLSerializableDictionaryItem this[int index]
		{
			get {return (XMLSerializableDictionaryItem)List[index];}
			set {List[index] = value;}
		}

		private XMLSerializableDictionaryItem GetItem(string key)
		{
			key = GetInternalKey(key);
			foreach(XMLSerializableDictionaryItem item in this)
			{
				if( GetInternalKey(item.Key) == key )
					return item;
			}
			return null;
		}
		public void Add( string key, string value )
		{
			this[key] = value;
		}

		public int Add(XMLSerializableDictionaryItem item)
		{
			return List.Add(item);
		}
	
		public void Remove(XMLSerializableDictionaryItem item)
		{
			List.Remove(item);
		}

		[XmlAttribute("ignoreCaseForKeys")]
		public bool IgnoreCaseForKeys
		{
			get { return _ignoreCaseForKeys; }
			set { _ignoreCaseForKeys = value; }
		}

		public bool Contains(string key)
		{
			XMLSerializableDictionaryItem firstFound = GetItem(key);
			return (firstFound != null);
		}

		/// <summary>
		/// Stored keys keep their original casing and both sides are lowered only at comparison, so
		/// "Name" and "NAME" match just while IgnoreCaseForKeys is true.
		/// </summary>
		private string GetInternalKey(string key)
		{
			if( IgnoreCaseForKeys )
				return key.ToLower();
			else
				return key;
		}

		protected override void OnInsert(int index, object value)
		{
			if(!(value is XMLSerializableDictionaryItem))
				throw new ArgumentException("Can't add objects other than XMLSerializableDictionaryItem in this collection");
			XMLSerializableDictionaryItem item = (XMLSerializableDictionaryItem)value;
			// The check runs before the item joins the list, so inserting a key that already
			// matches an existing one throws.
			if( Contains(item.Key) )
				throw new ArgumentException("This item already exists in the collection");
			base.OnInsert(index, value);
		}
	}
}
