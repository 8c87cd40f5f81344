/*
 * Holds a URL either as a System.Uri, when the string parses as absolute, or as a separate path
 * and query string otherwise. Every property branches on IsAbsoluteUri, so absolute URLs answer
 * from the Uri and relative ones from the stored strings. Setting the path or query of an absolute
 * URL builds a new Uri from NonPathPart, the path and the query, while a relative URL just stores
 * the value.
 */
using System;

namespace Se.AlteTec
{
	/// <summary>
	/// An url that may be absolute or relative.
	/// </summary>
	public class VirtualUrl
	{
		private Uri _uri = null;
		private string _localPath = null;
		private string _query = null;

		public VirtualUrl(string url)
		{
			try
			{
				// A relative string makes new Uri throw, and so does null; the catch treats every
				// failure as a relative url.
				_uri = new Uri(url);
			}
			catch
			{
				_uri = null;
				if (url != null)
				{
					// The split is at the first "?", so "a/b?x=1" gives path "a/b" and query
					// "?x=1". The query keeps its "?", as Uri.Query does.
					int index = url.IndexOf("?");
					_localPath = url;
					if (index > -1)
					{
						_localPath = url.Substring(0, index);
						_query = url.Substring(index);
					}
				}
			}
		}

		/// <summary>
		/// The Uri is stored without a check, so passing null gives a relative url whose path and
		/// query are both null.
		/// </summary>
		public VirtualUrl(Uri uri)
		{
			_uri = uri;
		}

		public bool IsAbsoluteUri
		{
			get
			{
				return _uri != null;
			}
		}

		public Uri AbsoluteUri
		{
			get
			{
				return _uri;
			}
			set
			{
				_uri = value;
			}
		}

		/// <summary>
		/// Scheme, host and port of an absolute url; null if relative.
		/// </summary>
		public string NonPathPart
		{
			get
			{
				if (IsAbsoluteUri)
				{
					string part = AbsoluteUri.Scheme + Uri.SchemeDelimiter + AbsoluteUri.Host;
					if (!AbsoluteUri.IsDefaultPort)
					{
						part = part + ":" + AbsoluteUri.Port;
					}
					return part;
				}
				return null;
			}
		}

		public string Path
		{
			get
			{
				if (IsAbsoluteUri)
				{
					return AbsoluteUri.AbsolutePath;
				}
				return LocalPath;
			}
		}

		public string LocalPath
		{
			get
			{
				if (IsAbsoluteUri)
				{
					return AbsoluteUri.LocalPath;
				}
				return _localPath;
			}
			set
			{
				if (IsAbsoluteUri)
				{
					string path = value;
					if (path == null)
					{
						path = "";
					}
					if (path.Length > 0 && !path.StartsWith("/"))
					{
						path = "/" + path;
					}
					// Query here comes from Uri.Query, which is empty or starts with "?", so it
					// can be appended as it is.
					AbsoluteUri = new Uri(NonPathPart + path + Query);
					return;
				}
				_localPath = value;
			}
		}

		public string Query
		{
			get
			{
				if (IsAbsoluteUri)
				{
					return AbsoluteUri.Query;
				}
				return _query;
			}
			set
			{
				if (IsAbsoluteUri)
				{
					string query = value;
					if (query == null)
					{
						query = "";
					}
					if (query.Length > 0 && !query.StartsWith("?"))
					{
						query = "?" + query;
					}
					// Same rebuild as for the path, from the path as it stands escaped; a null or
					// empty query removes the query part entirely.
					AbsoluteUri = new Uri(NonPathPart + AbsoluteUri.AbsolutePath + query);
					return;
				}
				_query = value;
			}
		}

		public override string ToString()
		{
			if (IsAbsoluteUri)
			{
				return AbsoluteUri.ToString();
			}
			// A relative url joins the path and query as stored, and adds no "?" of its own.
			string ret = Path;
			if (Query != null)
			{
				ret += Query;
			}
			return ret;
		}
	}
}
