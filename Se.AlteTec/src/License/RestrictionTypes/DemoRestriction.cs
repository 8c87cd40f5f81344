/*
 * Marks a license as demo-only: validation always passes, and the signing string and required
 * license version are fixed.
 */
namespace Se.AlteTec.License.RestrictionTypes
{
	public class DemoRestriction : Restriction
	{
		#region Implementation of Restriction

		public override string Description
		{
			get { return "License is only valid for demo purposes"; }
		}

		public override string SignData
		{
			// Yields "DemoRestriction:Yes" here; a subclass would put its own type name in front
			// instead.
			get { return GetType().Name + ":" + "Yes"; }
		}

		public override int RequiredLicenseVersion
		{
			get { return 3; }
		}

		protected override void InternalValidate()
		{
		}

		#endregion

		#region Equality Members

		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			DemoRestriction rObj = obj as DemoRestriction;
			if (rObj == null)
				return false;
			// Every DemoRestriction equals every other, so the constant hash code below stays
			// consistent with Equals.
			return true;
		}

		public override int GetHashCode()
		{
			return 0;
		}

		#endregion

	}
}
