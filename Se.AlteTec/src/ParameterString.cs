using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Se.AlteTec
{
	/// <summary>
	/// Query-string style list of names and values ("a=1&amp;b=2"), kept in the order they were
	/// added. Names ignore case, and a bare name ("a&amp;b=2") has the value "".
	/// </summary>
	public class ParameterString
	{
		private readonly OrderedDictionary _values = new OrderedDictionary(System.StringComparer.OrdinalIgnoreCase);
		private Encoding _encoding = Encoding.UTF8;

		public ParameterString()
		{
		}

		public ParameterString(string parameters)
		{
			Parse(parameters);
		}

		/// <summary>
		/// The encoding used to url-encode and decode names and values.
		/// </summary>
		public Encoding Encoding
		{
			get { return _encoding; }
			set { _encoding = value; }
		}

		/// <summary>
		/// The value, or null when the name is missing.
		/// </summary>
		public string this[string key]
		{
			get { return (string) _values[key]; }
			set { _values[key] = value; }
		}

		public ICollection Keys
		{
			get { return _values.Keys; }
		}

		public bool ContainsKey(string key)
		{
			return _values.Contains(key);
		}

		public void Remove(string key)
		{
			_values.Remove(key);
		}

		/// <summary>
		/// Sets the value, replacing the one a name already has.
		/// </summary>
		public void Add(string key, string value)
		{
			_values[key] = value;
		}

		/// <summary>
		/// Adds every url-encoded pair of a query string.
		/// </summary>
		public void Add(string parameters)
		{
			if (parameters == null)
				return;
			foreach (string pair in parameters.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int index = pair.IndexOf('=');
				string key = index < 0 ? pair : pair.Substring(0, index);
				string value = index < 0 ? "" : pair.Substring(index + 1);
				Add(HttpUtility.UrlDecode(key, Encoding), HttpUtility.UrlDecode(value, Encoding));
			}
		}

		/// <summary>
		/// Replaces the contents with the pairs of a query string.
		/// </summary>
		public void Parse(string parameters)
		{
			_values.Clear();
			Add(parameters);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (DictionaryEntry entry in _values)
			{
				if (sb.Length > 0)
					sb.Append('&');
				sb.Append(HttpUtility.UrlEncode((string) entry.Key, Encoding));
				sb.Append('=');
				sb.Append(HttpUtility.UrlEncode((string) entry.Value, Encoding));
			}
			return sb.ToString();
		}
	}
}
