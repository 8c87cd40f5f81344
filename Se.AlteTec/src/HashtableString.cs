using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace Se.AlteTec
{
	/// <summary>
	/// Class HashtableString
	/// extends a {System.Collection.Hashtable} making it possible to store String, String key,value
	/// pairs in a more simple manner and provide default return values when elements
	/// are missing.
	/// The overloaded indexer makes it possible to assign Hashtable["key"] = hts["key"]
	/// without having to use the cumbersome ToString().
	///
	/// This dictionary is <b>case insensitive</b> also when setting, i.e. new Key values
	/// replace key values with same text but with different casing.
	/// </summary>
	public class HashtableString : Hashtable
	{
		/// <summary>
		/// Creates a new HashtableString object.
		/// </summary>
		public HashtableString() : base() {
		}
	
		/// <summary>
		/// This indexer returns strings found in the HashtableString.
		/// If no items exists in the table with specified key name, <code>null</code>
		/// is returned.
		/// The indexer is case <em>insensitive</em> regarding string keys.
		/// </summary>
		public string this[string key] {
			get {string realKey = GetKey(key);
				 if( realKey != null )
					return (string)base[realKey];
				 return null;
			}
			set {
				 // The casing of the first stored key is kept; setting "KEY" after "key" replaces
				 // the value under "key".
				 string	realKey = GetKey(key);
				 if( realKey == null )
				 	realKey = key;
				base[realKey] = value;
			}
		}

		/// <summary>
		/// Retrieves a string specified by the key and if no such key exists,
		/// a default, specified value is returned.
		/// </summary>
		/// <param name="key">A key whose value should be returned</param>
		/// <param name="defaultValue">A default value that should be returned if no such key exists.</param>
		/// <returns></returns>
		public string this[string key, string defaultValue] {
			get 
			{
				string 		value = this[key];
				if( value == null )
					return defaultValue;
				return value;
			}
			// A null value stores defaultValue in its place, so this[k, "x"] = null stores "x".
			set 
			{
				// If setting a new, default values..l
				if(value != null)
					defaultValue = value;
				// Set or replace value.
				this[key] = defaultValue;
			}
		}

		/// <summary>
		/// Returns the real key name (if a key with the specified name
		/// exists in this dictionary in a case insensitive manner).
		/// </summary>
		/// If no key in this Hashdictionary exists, <code>null</code>
		/// is returned.
		/// <param name="keyName">A key in this Hashdictionary with a case insensitive search</param>
		/// <returns>A key in this Hashdictionary, null if no key exists</returns>
		private string GetKey(string keyName)
		{
			// Each lookup scans all keys, so it costs O(n); a null string key throws here.
			keyName = keyName.ToLower();
			foreach(object key in Keys)
			{
				if( (key.ToString()).ToLower() == keyName )
					return key.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the real key name as a string with a case insensitive search.
		/// <code>keyName</code> will be treated as a string and handled
		/// accordingly.
		/// </summary>
		/// <param name="keyName">An object that will be converted to
		/// a string and looked up in this dictionary</param>
		/// <returns>A key in this dictionary or <code>null</code> if it
		/// didn't exist, or if <code>keyName</code> was <code>null</code></returns>
		private string GetKey(object keyName)
		{
			if( keyName == null )
				return null;
			return GetKey(keyName.ToString());
		}

		/// <summary>
		/// Add a key in the dictionary with no reference or "empty-string-value"
		/// to a key.
		/// </summary>
		/// <param name="key">The key to add</param>
		public void Add(string key) {
			this[key] = null;
		}

		/// <summary>
		/// Add a new key, value pair to an existing
		/// HashtableString. If a key with the same name
		/// exists already (ignorecase) then the previous
		/// value will be replaced with "value".
		/// </summary>
		/// <param name="key">The key of this item</param>
		/// <param name="value">The value, a string</param>
		public void Add(string key, string value) {
			this[key] = value;
		}

		/// <summary>
		/// Adds a hashtableString to another with all keys.
		/// If a key already exists in the target, it is overwritten
		/// if a new value is given. If no new value is given (i.e. the
		/// value is null) nothing will be changed.
		/// </summary>
		/// <param name="hts">A HashtableString instance with keys that should be 
		/// added/replaced in the current HashtableString.</param>
		public void AddRange(HashtableString hts) {
			// A null value in hts leaves an existing value as it is.
			foreach( string key in hts.Keys )
				if( hts[key] != null || !Contains(key) )
					this[key] = hts[key];
		}

		/// <summary>
		/// Overrides method Remove in the baseclass.
		/// Removes the item whose key matches the string form
		/// of the specified key, ignoring case.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public override void Remove(object key) {
			string realKey = GetKey(key);
			if( realKey != null )
				base.Remove(realKey);
		}

		/// <summary>
		/// Returns whether a specific key exists in the HastableString.
		/// The check ignores case.
		/// </summary>
		/// <param name="key">A key</param>
		/// <returns></returns>
		public override bool Contains(object key) {
			// GetKey is applied a second time to a key that is already resolved, which gives the
			// same stored key.
			key = key == null ? key : GetKey(key);   
			return key != null && base.Contains(GetKey(key));
		}

		/// <summary>
		/// Adds an key, Value pair in the HashtableString
		/// containing objects. Both the key and the value object
		/// need to be of type string or an ArgumentException is thrown.
		/// </summary>
		/// <param name="key">The key to be added, must be a string</param>
		/// <param name="value">The value to set</param>
		public override void Add(object key, object value) {
			// Null values are rejected by the type test, but Add(string, string) accepts them.
			if (!(key is string) || !(value is string)) throw new ArgumentException("Can only add string key values");
			Add((string) key, (string) value);
		}

		/// <summary>
		/// Returns true if a key exists in the dictionary
		/// case insensitive
		/// </summary>
		public override bool ContainsKey(object key) {
			key = key == null ? key : GetKey(key);   
			return key != null && base.ContainsKey(key);
		}
		/// <summary>
		/// Checks to see whether any of the keys in the collection parameter (strings)
		/// exists in the HastableString.
		/// </summary>
		/// <param name="col">A collection containing keys (strings)</param>
		/// <returns>True if any key exists, false otherwise</returns>
		public bool ContainsAnyKey(ICollection col) {
			foreach(string key in col) {
				if( ContainsKey(key) )
					return true;
			}

			return false;
		}
		/// <summary>
		/// Sets a new object value to an object,
		/// the key too has to be an object (will be casted to string)
		/// </summary>
		public override object this[object key] {
			// Keys that are not strings become null, which throws in GetKey.
			get { return this[key as string];}
			set { this[key as string] = value as string;}
		}

		/// <summary>
		/// @inherit
		/// </summary>
		protected override bool KeyEquals(object item, object key)
		{
			key = key == null ? key : GetKey(key);   
			if( item == null && key == null)
				return true;
			
			// Matching is done on the resolved stored key, so hash-bucket equality also ignores
			// case.
			return (item == null || key == null) ? false : base.KeyEquals(item as string, key is string || key == null ? key : GetKey(key));
		}

		/// <summary>
		/// Returns a string containing all keys in the HashtableString,
		/// separated by a separatorstring. Values are not listed.
		/// </summary>
		/// <param name="separator">A string that separates the keys</param>
		/// <returns>All keys in a string with the separator</returns>
		public string ToString(string separator) {
			return ToString((string) null, separator, (CoderDelegate) null);
		}

		/// <summary>
		/// Returns a string (query-string alike) containing all items
		/// and values in the HashtableString, separated by a separatorstring.
		/// Any item without a value will not be listed with a value.
		/// </summary>
		/// <remarks>
		/// You may specify any encoding/decoding delegate to wrapp encoding to target
		/// syntax for both key and value pairs.
		/// </remarks>
		/// <param name="separator">A string used to separate key and value items in the HashtableString</param>
		/// <param name="encoder">An optional encoder method for each key, value pair - assuming String data both in and out returned data are Strings</param>
		/// <returns>All key,value pairs in a string with the field separator </returns>
		public string ToString(string separator, CoderDelegate encoder) { return ToString(null, separator, encoder); }
		
		/// <summary>
		/// Returns a string (query-string alike) containing all items
		/// and values in the HashtableString, separated by a separatorstring.
		/// </summary>
		/// <param name="keyValueSeparator">A string used to separate key and value items in the HashtableString</param>
		/// <param name="pairSeparator">A string that separates multiple categories items in the HashtableString</param>
		/// <returns>All key,value pairs in a string with the two field separators</returns>
		public string ToString(string keyValueSeparator, string pairSeparator) {
			return ToString(keyValueSeparator, pairSeparator, (CoderDelegate) null);
		}

		/// <summary>
		/// Returns a string (querystring alike) containing all items
		/// and values in the HashtableString, separated by a specified keyValueSeparator string.
		/// Separated by a separatorstring.
		/// </summary>
		/// <remarks>
		/// You may specify any encoding/decoding delegate to wrapp encoding to target
		/// syntax for both key and value pairs.
		/// </remarks>
		/// <param name="keyValueSeparator">A string used to separate key and value items in the HashtableString</param>
		/// <param name="pairSeparator">A string that indicates separation pairs items in the HashtableString</param>
		/// <param name="encoder">An optional encoder method for each key, value pair - assuming String data both in and out returned data are Strings</param>
		/// <returns>All key,value pairs in a string with the two field separators</returns>
		public string ToString(string keyValueSeparator, string pairSeparator, CoderDelegate encoder) {
			string		retVal = "";

			// Order follows Hashtable enumeration, which is not insertion order; keys with null
			// values are written without a separator.
			foreach(string key in Keys) {
				if( retVal.Length > 0 ) { 
					retVal += pairSeparator;
				}
				if( encoder != null)
					retVal += encoder(key);
				else
					retVal += key;
				if(keyValueSeparator != null && this[key] != null) {
					if(encoder != null)
						retVal += keyValueSeparator + encoder(this[key]);
					else
						retVal += keyValueSeparator + this[key];
				}
				}
			return retVal;
			}

		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">The keyValue separator</param>
		/// <param name="pairSeparator">The pair separator</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string pairSeparator) {
			return Parse(data, keyValueSeparator, pairSeparator, (CoderDelegate) null);
		}

		/// <summary>
		/// Static method, that parses a querystring alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <remarks>
		/// You may specify any encoding/decoding delegate to wrapp encoding from target
		/// syntax for both key and value pairs.
		/// </remarks>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">The keyValue separator</param>
		/// <param name="pairSeparator">The pair separator</param>
		/// <param name="decoder">An optional decoder method for each key, value pair - assuming String data both in and out returned data are Strings</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string pairSeparator, CoderDelegate decoder) {
			// The literal separators are escaped to make regex patterns, so characters such as '.'
			// or '|' are matched literally.
			return Parse(data, keyValueSeparator, keyValueSeparator == null ? keyValueSeparator : Regex.Escape(keyValueSeparator), pairSeparator == null ? pairSeparator : Regex.Escape(pairSeparator), RegexOptions.None, decoder);
		}

		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">A string repesenting the keyValue separator to use in assembling data.</param>
		/// <param name="keyValueSeparatorExpression">An escaped regex expression for separation of key and values</param>
		/// <param name="pairSeparatorExpression">An escaped regex expression for separation of key-values pairs.</param>
		/// <param name="regexOptions">Options for regex engine</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string keyValueSeparatorExpression, string pairSeparatorExpression, RegexOptions regexOptions) {
			return Parse(data, keyValueSeparator, keyValueSeparatorExpression, pairSeparatorExpression, regexOptions, null);
		}
        
		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">The keyValue separator</param>
		/// <param name="keyValueSeparatorExpression">A regex expression for separating keyvalues</param>
		/// <param name="pairSeparatorExpression">A regex expression for separating pairs</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string keyValueSeparatorExpression, string pairSeparatorExpression) {
			return Parse(data, keyValueSeparator, keyValueSeparatorExpression, pairSeparatorExpression, RegexOptions.None);
		}
        
		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <remarks>
		/// You may specify any encoding/decoding delegate to wrapp encoding from target
		/// syntax for both key and value pairs.
		/// </remarks>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">The keyValue separator</param>
		/// <param name="keyValueSeparatorExpression">An escaped regex expression to separate keyvalues</param>
		/// <param name="pairSeparatorExpression">The escaped regex expression to separate pairs</param>
		/// <param name="regexOptions">Allows control of the regex engine options used in splitting the parameter string</param>
		/// <param name="decoder">An optional decoder method for each key, value pair - assuming String data both in and out returned data are Strings</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string keyValueSeparatorExpression, string pairSeparatorExpression, RegexOptions regexOptions, CoderDelegate decoder) {
			return Parse(data, keyValueSeparator, keyValueSeparatorExpression, pairSeparatorExpression, regexOptions, regexOptions, decoder);
		}
        
		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">A string repesenting the keyValue separator to use in assembling data.</param>
		/// <param name="keyValueSeparatorExpression">An escaped regex expression for separation of key and values</param>
		/// <param name="pairSeparatorExpression">An escaped regex expression for separation of key-values pairs.</param>
		/// <param name="keyValueSeparatorOptions">Allows control of the regex engine options used in splitting the parameter keyvalues</param>
		/// <param name="pairSeparatorOptions">Allows control of the regex engine options used in splitting the parameter pairs</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string keyValueSeparatorExpression, string pairSeparatorExpression, RegexOptions keyValueSeparatorOptions, RegexOptions pairSeparatorOptions) {
			return Parse(data, keyValueSeparator, keyValueSeparatorExpression, pairSeparatorExpression, keyValueSeparatorOptions, pairSeparatorOptions, null);
		}

		/// <summary>
		/// Static method that parses a queryString alike string into items
		/// and returns the HashtableString will all items in it.
		/// </summary>
		/// <remarks>
		/// You may specify any encoding/decoding delegate to wrapp encoding from target
		/// syntax for both key and value pairs.
		/// </remarks>
		/// <param name="data">The data to be trimmed into new items in the returned <code>HashtableString</code></param>
		/// <param name="keyValueSeparator">A string repesenting the keyValue separator to use in assembling data.</param>
		/// <param name="keyValueSeparatorExpression">An escaped regex expression for separation of key and values</param>
		/// <param name="pairSeparatorExpression">An escaped regex expression for separation of key-values pairs.</param>
		/// <param name="keyValueSeparatorOptions">Allows control of the regex engine options used in splitting the parameter keyvalues</param>
		/// <param name="pairSeparatorOptions">Allows control of the regex engine options used in splitting the parameter pairs</param>
		/// <param name="decoder">An optional decoder method for each key, value pair - assuming String data both in and out returned data are Strings</param>
		/// <returns>A parsed HashtableString based on <code>data</code></returns>
		public static HashtableString Parse(string data, string keyValueSeparator, string keyValueSeparatorExpression, string pairSeparatorExpression, RegexOptions keyValueSeparatorOptions, RegexOptions pairSeparatorOptions, CoderDelegate decoder) {
			HashtableString		retVal = new HashtableString();

			// Null or empty data gives an empty table.
			if(data != null && data.Length > 0)  {
				string[]	pairList = Regex.Split(data, pairSeparatorExpression, pairSeparatorOptions);
				foreach(string s in pairList) {
					string		key = s, value = null;
					if(key != null && key.Length > 0) {
						if(keyValueSeparatorExpression != null) {
							string[]	keyVals = Regex.Split(s, keyValueSeparatorExpression, keyValueSeparatorOptions);
							key = keyVals[0];
							if( keyVals.Length == 2 )
								value = keyVals[1];
							else if( keyVals.Length > 2 )
							{
								// Extra separators are joined back into the value, so "a=b=c" with
								// "=" gives key a and value "b=c".
								value = String.Join(keyValueSeparator, keyVals, 1, keyVals.Length - 1);
							}
						}
						if(decoder != null) {
							key = decoder(key);
							value = decoder(value);
						}
						// Repeated keys that differ only in case keep the last value under the
						// casing seen first.
						retVal.Add(key, value);
					}
				}
			}
			return retVal;
		}
	}
}
