/*
 * Wraps a non-empty link string and works out its kind and parts on demand. The kind is mailto or
 * callto by a case-insensitive prefix test, and Normal otherwise.
 */
#region Using Directives

using System;
using System.Text.RegularExpressions;

#endregion

namespace EmailEncoder.Core
{
	public class LinkHelper
	{
		#region Fields

		private LinkType _linkType;
		private string _displayValue;
		private string _emailSubject;

		#endregion

		#region Properties

		public string Link { get; private set; }

		public LinkType LinkType
		{
			get
			{
				// A cached value equal to default(LinkType) counts as unset, so a kind equal to
				// the default is worked out again on each read.
				if (_linkType == default(LinkType))
				{
					if (Link.ToLower().StartsWith("mailto:"))
					{
						_linkType = LinkType.Mailto;
					}
					else if (Link.ToLower().StartsWith("callto"))
					{
						_linkType = LinkType.Callto;
					}
					else
					{
						_linkType = LinkType.Normal;
					}
				}
				return _linkType;
			}
		}

		public string DisplayValue
		{
			get
			{
				if (_displayValue == null)
				{
					if (LinkType == LinkType.Mailto)
					{
						_displayValue = Regex.Replace(Link, "^mailto:(.+?)(?:\\?.*|$)", "$1", RegexOptions.IgnoreCase);
					}
					else
					{
						_displayValue = Link;
					}
				}
				return _displayValue;
			}
		}

		public string EmailAddress
		{
			get
			{
				if (LinkType != LinkType.Mailto)
				{
					throw new ApplicationException("Link is not a Mailto link. " + Link);
				}
				return DisplayValue;
			}
		}

		public string EmailSubject
		{
			get
			{
				// Throws for non-mailto links on the first read. The subject is parsed again on
				// every call.
				if (_emailSubject == null && LinkType != LinkType.Mailto)
				{
					throw new ApplicationException("Link is not a Mailto link. " + Link);
				}

				Match match = Regex.Match(Link, "subject=(.+?)(?:&|$)");
				_emailSubject = match.Success ? match.Groups[1].Value : string.Empty;
				return _emailSubject;
			}
		}

		#endregion

		#region Public Methods

		public LinkHelper(string link)
		{
			if (string.IsNullOrEmpty(link))
			{
				throw new ArgumentNullException("link");
			}

			Link = link;
		}

		public override string ToString()
		{
			return Link;
		}

		/// <summary>
		/// Only a well-formed relative link is resolved against baseUri. Absolute or malformed
		/// links are returned unchanged.
		/// </summary>
		public string CreateAbsoluteLink(Uri baseUri)
		{
			string link = Link;

			if (Uri.IsWellFormedUriString(link, UriKind.Relative))
			{
				link = new Uri(baseUri, link).ToString();
			}

			return link;
		}

		#endregion
	}
}
