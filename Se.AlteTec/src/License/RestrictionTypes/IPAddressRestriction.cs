/*
 * Restricts a license to one or more IP addresses, kept parsed and exchanged as one
 * comma-separated XML attribute. Setup resolves the local host name through DNS and sets IsValid
 * when any listed address belongs to this computer. InternalValidate throws otherwise. Listing
 * more than one address raises the required license version to 4.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml.Serialization;
using System.Text;

namespace Se.AlteTec.License.RestrictionTypes
{
	/// <summary> Restricts usage of license to an ip number</summary>
	public class IPAddressRestriction : Restriction
	{		
		private ArrayList _ipAddresses;		

		/// <summary>The ipaddress</summary>
		[XmlAttribute("ipAddress")]
		public string Address
		{
			get 
			{ 
				if (_ipAddresses == null)
					return string.Empty;

				// The addresses are joined with commas and no spaces, and this text is also what
				// SignData signs.
				StringBuilder sb = new StringBuilder();
				foreach (IPAddress ip in _ipAddresses)
				{
					if (sb.Length > 0) sb.Append(",");
					sb.Append(ip.ToString());
				}
				return sb.ToString();
			}
			set { 
				try
				{ 					
					_ipAddresses = new ArrayList();
					string[] addressStrings = value.Split(',');

					foreach (string addressString in addressStrings)
					{
						if (addressString == null || addressString.Length == 0)
							continue;
						_ipAddresses.Add(IPAddress.Parse(addressString));
					}
				}
				catch (Exception e)
				{
					throw new LicenseException("Error parsing ipaddress " + value, e);
				}
			}
		}

		public override string Description
		{
			get { return "Restricts running to the ip address " + Address; }
		}

		public override string SignData
		{
			get { return GetType().Name + ":" + Address; }
		}
		
		public override int RequiredLicenseVersion
		{
			get 
			{ 
				if (_ipAddresses == null || _ipAddresses.Count <= 1)
					return 1;
				else
					return 4;
			}
		}

		public IPAddressRestriction()
		{
		}

		public IPAddressRestriction(params IPAddress[] ipaddress)
		{
			_ipAddresses = new ArrayList(ipaddress.Length);
			_ipAddresses.AddRange(ipaddress);
		}

		protected override void InternalValidate()
		{
			if (!IsValid)
				throw new ValidationException("This license is restricted to ipnumber " + Address);
		}
	
		protected override void Setup()
		{
			// Throws when nothing is listed, rather than leaving the restriction unmet.
			if (_ipAddresses == null || _ipAddresses.Count == 0)
				throw new ValidationException("No ipaddress supplied. Restriction failed");

			string hostName = Dns.GetHostName();                         
			IPHostEntry localhost = Dns.GetHostByName(hostName);			

			foreach (IPAddress ipAddress in _ipAddresses)
				if (IsIPAddressValid(ipAddress, localhost.AddressList))
				{
					IsValid = true;
					break;
				}

			base.Setup();
		}

		private static bool IsIPAddressValid(IPAddress ipAddress, IPAddress[] hostAddresses)
		{
			if (ipAddress.Equals(IPAddress.None))
				return false;

			if (IPAddress.IsLoopback(ipAddress))
				return false; 
			
			foreach (IPAddress hostIPAddress in hostAddresses)
				if (ipAddress.Equals(hostIPAddress))
					return true;
			
			return false;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) 
				return true;
			if (!(obj is IPAddressRestriction)) 
				return false;

			IPAddressRestriction other = (IPAddressRestriction) obj;
			// Null and empty lists count as equal; otherwise the lists must match entry by entry,
			// in order.
			if (_ipAddresses == null || _ipAddresses.Count == 0)
				if (other._ipAddresses == null || other._ipAddresses.Count == 0)
					return true;

			if (_ipAddresses == null || other._ipAddresses == null)
				return false;

			if (_ipAddresses.Count != other._ipAddresses.Count)
				return false;

			for (int i=0; i<_ipAddresses.Count; i++)
				if (!Object.Equals(_ipAddresses[i],other._ipAddresses[i]))
					return false;

			return true;
		}

		public override int GetHashCode()
		{
			if (_ipAddresses == null || _ipAddresses.Count == 0)
				return 0;
			
			// XOR ignores order, which still fits Equals, since equal lists give equal hashes.
			int hashCode = 0;
			foreach (IPAddress ip in _ipAddresses)
				hashCode ^= ip.GetHashCode();

			return hashCode;
		}
	}
}
