/*
 * Restricts a license to machines in a DNS domain. The computer passes if one of a few candidate
 * host names in that domain resolves to an address owned by a local network adapter. Setup does
 * the lookup and sets IsValid, and InternalValidate throws when it was not set. Extra host names
 * come from repeated HostName XML elements. Only the domain name takes part in SignData, Equals
 * and GetHashCode.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Management;
using System.Net;

namespace Se.AlteTec.License.RestrictionTypes
{
	/// <summary> Restricts usage of license to a domain </summary>
	public class DomainRestriction : Restriction
	{		
		private string _domainName;
		private ArrayList _hostNames;

		/// <summary> The name of the domain</summary>
		[XmlAttribute("domainName")]
		public string DomainName
		{
			get { return _domainName; }
			// The name is stored trimmed and lowercased, so " Example.ORG " and "example.org"
			// compare equal and sign the same.
			set
			{ 
				_domainName = value;
				if (_domainName != null)
					_domainName = _domainName.Trim().ToLower();
			}
		}

		[XmlElement("HostName")]
		public string[] XMLHostNames
		{
			get { return _hostNames == null ? null : (string[]) _hostNames.ToArray(typeof(string)); }	
			// A null array from the serializer becomes an empty list, not null.
			set 
			{ 
				if (value != null)
					_hostNames = new ArrayList(value);
				else 
					_hostNames = new ArrayList();
			}	
		}

		[XmlIgnore()]
		public string this[int index]
		{
			get 
			{ 
				// Bounds are checked against Count, so any index on a restriction that has no list
				// throws IndexOutOfRangeException.
				if (index < 0 || index >= Count)
					throw new IndexOutOfRangeException("index " + index + " is out of range");

				return (string) _hostNames[index];
			}
			set 
			{ 
				if (index < 0 || index >= Count)
					throw new IndexOutOfRangeException("index " + index + " is out of range");

				_hostNames[index] = value; 
			}
		}

		[XmlIgnore()]
		public int Count
		{
			get { return _hostNames == null ? 0 : _hostNames.Count; }
		}


		public override string Description
		{
			get { return "Restricts running to the domain " + (DomainName != null ? DomainName : ""); }
		}

		public override string SignData
		{
			get { return GetType().Name + ":" + DomainName; }
		}

		public override int RequiredLicenseVersion
		{
			get { return 2; }
		}

		public DomainRestriction()
		{
		}

		public DomainRestriction(string domainName)
		{
			DomainName = domainName;
		}

		protected override void InternalValidate()
		{
			if (!IsValid)
			{
				string hostname = Dns.GetHostName().ToLower();
				throw new ValidationException("This license is restricted to the domain " + DomainName 
					+ ".\nIf the computer is part of the domain, make sure that the computername (" 
					+ hostname + ") is listed in the license file.");
			}
		}
	
		protected override void Setup()
		{
			if (DomainName == null || DomainName.Length == 0)
				throw new ValidationException("Can't restrict to an empty domainName");

			//get all ipaddresses for the computer
			SelectQuery query = new SelectQuery("select * from Win32_NetworkAdapter");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
			ArrayList ipAddresses = new ArrayList();
			foreach (ManagementObject mo in searcher.Get())
			{
				foreach (ManagementObject adapter in mo.GetRelated("Win32_NetworkAdapterConfiguration"))
				{
					bool ipEnabled = (bool) adapter["IPEnabled"];
					if (ipEnabled)
					{
						string[] rawAddresses = (string[]) adapter["IPAddress"];
						foreach (string rawAddress in rawAddresses)
						{
							IPAddress ipAddress = IPAddress.Parse(rawAddress);								
							ipAddresses.Add(ipAddress);
						}
					}
				}
			}
			
			//collect all hostnames from all ipAddresses 
			ArrayList hostNames = new ArrayList();

			//permitted hostnames
			if (_hostNames != null && _hostNames.Count > 0)
				hostNames.AddRange(_hostNames);

			//computername
			hostNames.Insert(0, Dns.GetHostName());

			//www
			hostNames.Insert(1, "www");

			bool found = false;
			for (int i=0; i<hostNames.Count && !found; i++)
			{
				// A name that fails to resolve throws, and the empty catch moves on to the next
				// candidate; both loops stop at the first match.
				try
				{
					string hostName = hostNames[i] + "." + DomainName;
					IPHostEntry host = Dns.GetHostByName(hostName);
					for (int j=0; j<ipAddresses.Count && !found; j++)
					{
						IPAddress ip = (IPAddress) ipAddresses[j];
						if (IPAddress.IsLoopback(ip)) //ignore loopback
							continue;

						foreach (IPAddress hostIp in host.AddressList)
							if (hostIp.Equals(ip))
							{
								IsValid = true;
								found = true;
								break;
							}
					}
				}
				catch
				{
					// host not registered. continue to next
				}
			}

			// The base Setup runs after IsValid may have been set, whether or not a match was
			// found.
			base.Setup();
		}

		public void Add(string hostname)
		{
			if (hostname == null) throw new ArgumentNullException("hostname");

			if (_hostNames == null)
				_hostNames = new ArrayList();

			_hostNames.Add(hostname);
		}

		public override bool Equals(object obj)
		{
			if (this == obj) 
				return true;
			if (!(obj is DomainRestriction)) 
				return false;

			DomainRestriction other = (DomainRestriction) obj;
			// Host names are ignored, so two restrictions for the same domain are equal even with
			// different lists.
			return Object.Equals(_domainName, other._domainName);
		}

		public override int GetHashCode()
		{
			if (_domainName == null) return 0;

			return _domainName.GetHashCode();
		}
	}
}
