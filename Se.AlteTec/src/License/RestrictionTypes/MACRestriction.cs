/*
 * Restricts a license to one or more MAC addresses, stored as a string array and exchanged as one
 * comma-separated attribute that is normalized on input. Setup reads the network adapters through
 * WMI and sets IsValid at the first adapter whose address matches a listed one. InternalValidate
 * throws when none did. Listing more than one address requires license version 4.
 */
using System;
using System.Xml.Serialization;
using System.Management;

namespace Se.AlteTec.License.RestrictionTypes
{
	/// <summary> Restricts usage to a mac address</summary>
	public class MACRestriction : Restriction
	{
		//xml variables
		private string[] _macAddresses;

		/// <summary> The mac address</summary>
		[XmlAttribute("macAddress")]
		public string MACAddress
		{
			get 
			{ 
				if (_macAddresses == null || _macAddresses.Length == 0)
					return string.Empty;

				return string.Join(",", _macAddresses); 
			}
			set 
			{ 
				// A null or empty value clears the list, so the getter then returns an empty
				// string.
				if (value == null || value.Length == 0)
				{
					_macAddresses = null;
					return;
				}

				// Dashes become colons and spaces are removed before splitting. For example,
				// "AA-BB-CC-DD-EE-FF, 11-22-33-44-55-66" gives "AA:BB:CC:DD:EE:FF" and
				// "11:22:33:44:55:66".
				value = value.Replace("-", ":");
				value = value.Replace(" ", "");
				_macAddresses = value.Split(',');
			}
		}

		public override string Description
		{
			get { return "Restricts usage to the mac address " + MACAddress; }
		}

		public override string SignData
		{
			get { return GetType().Name + ":" + MACAddress; }
		}
		
		public override int RequiredLicenseVersion
		{
			get 
			{ 
				if (_macAddresses == null || _macAddresses.Length <= 1)
					return 1;
				else
					return 4;
			}
		}
		
		public MACRestriction()
		{
		}

		public MACRestriction(string macAddress)
		{
			MACAddress = macAddress;
		}

		protected override void InternalValidate()
		{
			if (!IsValid)
				throw new ValidationException("This license is restricted to macAddress " + MACAddress);
		}

		protected override void Setup()
		{
			//get the local macAddress
			ManagementClass mc = new ManagementClass("Win32_NetworkAdapter");
			ManagementObjectCollection col = mc.GetInstances();

			try
			{
				// Adapters without a MAC address or manufacturer are skipped, as are those whose
				// manufacturer is exactly "Microsoft".
				foreach (ManagementObject mo in col)
				{ 
					object macObj = mo["MacAddress"];
					if (macObj == null)
						continue;
					if (mo["Manufacturer"] == null)
						continue;

					string manufacturer = mo["Manufacturer"].ToString();
					if (manufacturer == "Microsoft")
						continue;

					string macAddress = macObj.ToString();

					// With no listed addresses nothing matches, so IsValid is left as it was;
					// unlike IPAddressRestriction, this does not throw.
					if (IsMacAddressValid(macAddress, _macAddresses))
					{
						IsValid = true;
						break;
					}		
				}		
			}
			finally
			{
				// The WMI collection is disposed even if reading an adapter throws.
				col.Dispose();
			}

			base.Setup();
		}

		private static bool IsMacAddressValid(string macAddress, string[] adresses)
		{
			if (macAddress == null || macAddress.Length == 0) return false;
			if (adresses == null || adresses.Length == 0) return false;

			// Matching ignores case and also accepts two fixed character rewrites: "w" turned into
			// "`" in the listed address, or "`" removed from the local one.
			foreach (string address in adresses)
				if(macAddress.ToLower() == address.ToLower())
					return true;
				else if (macAddress.ToLower() == address.ToLower().Replace("w", "`"))
					return true;
				else if (macAddress.ToLower().Replace("`", "") == address.ToLower())
					return true;

			return false;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) 
				return true;
			if (!(obj is MACRestriction)) 
				return false;

			MACRestriction other = (MACRestriction) obj;
			// Equals compares entries in order and with case, while matching in Setup ignores
			// case.
			if (_macAddresses == null || _macAddresses.Length == 0)
				if (other._macAddresses == null || other._macAddresses.Length == 0)
					return true;

			if (_macAddresses == null || other._macAddresses == null)
				return false;

			if (_macAddresses.Length != other._macAddresses.Length)
				return false;

			for (int i=0; i<_macAddresses.Length; i++)
				if (!Object.Equals(_macAddresses[i],other._macAddresses[i]))
					return false;

			return true;
		}

		public override int GetHashCode()
		{
			if (_macAddresses == null || _macAddresses.Length == 0)
				return 0;

			int hashCode = 0;
			for (int i=0; i<_macAddresses.Length; i++)
				hashCode ^= _macAddresses[i].GetHashCode();
			return hashCode;
		}
	}
}
