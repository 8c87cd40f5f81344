/*
 * Restriction that marks a license for development use. It runs no check because InternalValidate
 * is empty, and it requires license version 2. Every instance equals every other, hence the
 * constant hash code.
 */
namespace Se.AlteTec.License.RestrictionTypes
{
	/// <summary> Restiction used for development purposes</summary>
	public class DeveloperRestriction : Restriction
	{	
		public override string Description
		{
			get { return "License is only valid for developing purposes"; }
		}

		public override string SignData
		{
			get { return GetType().Name + ":" + "Yes"; }
		}

		public override int RequiredLicenseVersion
		{
			get { return 2; }
		}

		protected override void InternalValidate()
		{
		}

		public override bool Equals(object obj)
		{
			if (this == obj) 
				return true;
			if (!(obj is DeveloperRestriction)) 
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			return 0;
		}
	}
}
