using System;
using System.Collections;

namespace Se.AlteTec
{
	/// <summary>
	/// Reads and modifies the path and query parameters of an url.
	/// </summary>
	public class UriUtil
	{
		/// <summary>
		/// Built only by the constructors; ToString and AbsoluteHostPathAndQuery read it directly
		/// and fail if it is null.
		/// </summary>
		private VirtualUrl _virtualUrl = null;
		/// <summary>
		/// Holds the parsed query; it is the source of truth that every change is copied back into
		/// the url from.
		/// </summary>
		private ParameterString _parameters = new ParameterString();

		public UriUtil(string uri)
		{
			this.VirtualUrl = new VirtualUrl(uri);
		}

		public UriUtil(System.Uri uri)
		{
			this.VirtualUrl = new VirtualUrl(uri);
		}

		public UriUtil(VirtualUrl uri)
		{
			this.VirtualUrl = uri;
		}

		/// <summary>
		/// The absolute uri, or null if the url is relative.
		/// </summary>
		public System.Uri Uri
		{
			get
			{
				VirtualUrl url = this.VirtualUrl;
				if (url != null && url.IsAbsoluteUri)
				{
					return url.AbsoluteUri;
				}
				return null;
			}
			set
			{
				this.VirtualUrl = new VirtualUrl(value);
			}
		}

		public VirtualUrl VirtualUrl
		{
			get
			{
				if (_virtualUrl == null)
				{
					// Only reached if the field is null, when AbsoluteHostPathAndQuery itself
					// dereferences the null field.
					_virtualUrl = new VirtualUrl(AbsoluteHostPathAndQuery);
				}
				return _virtualUrl;
			}
			set
			{
				_virtualUrl = value;
				// Setting the url re-reads its query so the parameter map matches the new url.
				Query = _virtualUrl.Query;
			}
		}

		public string AbsoluteHostPathAndQuery
		{
			get
			{
				if (_virtualUrl.IsAbsoluteUri)
				{
					return _virtualUrl.AbsoluteUri.AbsoluteUri;
				}
				return ToString();
			}
		}

		/// <summary>
		/// Gets or sets a query parameter. Setting null removes the parameter.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if (_parameters.ContainsKey(key))
				{
					return _parameters[key];
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					_parameters[key] = value;
				}
				else
				{
					_parameters.Remove(key);
				}
				// Every parameter change rewrites the url query, which rebuilds an absolute Uri
				// each time.
				this.VirtualUrl.Query = Query;
			}
		}

		public string Query
		{
			get
			{
				return _parameters.ToString();
			}
			set
			{
				string query = value;
				// The leading '?' that Uri.Query and VirtualUrl keep is stripped before parsing.
				if (query != null && query.StartsWith("?"))
				{
					query = query.Substring(1);
				}
				_parameters = new ParameterString(query);
				this.VirtualUrl.Query = Query;
			}
		}

		public ICollection Keys
		{
			get
			{
				return _parameters.Keys;
			}
		}

		public string LocalPath
		{
			get
			{
				return this.VirtualUrl.LocalPath;
			}
			set
			{
				this.VirtualUrl.LocalPath = value;
			}
		}

		public override string ToString()
		{
			return _virtualUrl.Path + "?" + Query;
		}

		/// <summary>
		/// Copies the parameters of another url into this one.
		/// </summary>
		/// <param name="u">the url to take parameters from</param>
		/// <param name="appendPresentValues">if true, values of parameters already present are joined with a comma</param>
		public void MergeParameters(UriUtil u, bool appendPresentValues)
		{
			foreach (string key in u.Keys)
			{
				// Existing values are appended only when appendPresentValues is true; otherwise
				// the other url's value overwrites.
				string value = this[key];
				if (value == null || !appendPresentValues)
				{
					this[key] = u[key];
				}
				else
				{
					this[key] = value + "," + u[key];
				}
			}
		}

		/// <summary>
		/// A null path throws.
		/// </summary>
		public static string EnsureSlashAtEnd(string path)
		{
			if (!path.EndsWith("/"))
			{
				return path + "/";
			}
			return path;
		}
	}
}
