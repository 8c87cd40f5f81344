/*
 * Restricts a license to a point in time. The date is held as a DateTime and can only be set
 * through ValidToString, which reads and writes the fixed pattern yyyy-MM-dd HH:mm:ss. The XML,
 * the description and the signed text therefore all use the same form.
 */
using System;
using System.Xml.Serialization;

namespace Se.AlteTec.License.RestrictionTypes
{
	/// <summary> Restricts usage up until a specified points</summary>
	public class ValidToRestriction : Restriction
	{
		private DateTime _validTo;

		/// <summary> The date when the license expires </summary>
		[XmlIgnore]
		public DateTime ValidTo
		{
			get { return _validTo; }
		}

		/// <summary> The date the license is valid to </summary>
		[XmlAttribute("validTo")]
		public string ValidToString
		{
			get { return ValidTo.ToString("yyyy-MM-dd HH:mm:ss"); }
			// ParseExact throws on a null value or any other layout, so a malformed attribute
			// stops the license from loading.
			set { _validTo = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", null); }
		}

		public override string Description
		{
			get { return "Permits usage until " + ValidToString; }
		}

		public override string SignData
		{
			get { return GetType().Name + ":" + ValidToString; }
		}

		public override int RequiredLicenseVersion
		{
			get { return 1; }
		}

		public ValidToRestriction()
		{
		}

		protected override void InternalValidate()
		{
			// Compared with local time; the license still passes at the exact expiry second and
			// fails only after it.
			if (DateTime.Now > ValidTo)
				throw new ValidationException("This license has expired. Was valid until " + ValidTo.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		public override bool Equals(object obj)
		{
			if (this == obj) 
				return true;
			if (!(obj is ValidToRestriction)) 
				return false;

			ValidToRestriction other = (ValidToRestriction) obj;
			return Object.Equals(_validTo, other._validTo);
		}

		public override int GetHashCode()
		{
			return _validTo.GetHashCode();
		}
	}
}
