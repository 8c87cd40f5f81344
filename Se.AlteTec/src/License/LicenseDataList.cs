using System;
using System.Collections;

namespace Se.AlteTec.License
{
	/// <summary> Strongly typed collection of <see cref="LicenseData"/>'s </summary>
	public class LicenseDataList : CollectionBase
	{
		/// <summary> Collection indexer</summary>
		public LicenseData this[int i]
		{
			get	{ return (LicenseData) List[i]; }
			set	{ List[i] = value; }
		}
		
		/// <summary> Default constructor</summary>
		public LicenseDataList()
		{
		}

		/// <summary> Adds a <see cref="LicenseData"/></summary>
		public int Add(LicenseData licenseData)
		{
			return List.Add(licenseData);
		}

		/// <summary> Removes a <see cref="LicenseData"/></summary>
		public void Remove(LicenseData licenseData)
		{
			List.Remove(licenseData);
		}

		/// <summary> Gets the index of a <see cref="LicenseData"/> instance </summary>
		public int GetIndex(LicenseData licenseData)
		{
			// Compares by reference, not by value.
			for (int i=0; i<Count; i++)
				if (this[i] == licenseData) return i;
			return -1;
		}			
		
		/// <summary> Inserts a <see cref="LicenseData"/> instance at the supplied index</summary>
		/// <param name="index">A zero-based index</param>
		/// <param name="licenseData">The license data</param>
		public void Insert(int index, LicenseData licenseData)
		{
			List.Insert(index, licenseData);
		}
		
		/// <summary>
		/// These hooks confine the untyped CollectionBase storage to LicenseData.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			if (!(value is LicenseData))
		    	throw new ArgumentException("value must be of type LicenseData.","value");
		}
		
		protected override void OnRemove(int index, object value)
		{
			if (!(value is LicenseData))
		    	throw new ArgumentException("value must be of type LicenseData.","value");
		}
		
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is LicenseData))
		    	throw new ArgumentException("newValue must be of type LicenseData.","newValue");
		}
		
		protected override void OnValidate(object value)
		{
			if (!(value is LicenseData))
				throw new ArgumentException("value must be of type LicenseData.");
		}
	}
}
