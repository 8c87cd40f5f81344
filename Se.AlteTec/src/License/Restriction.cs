using System.Xml.Serialization;

namespace Se.AlteTec.License
{
	/// <summary>
	/// Abstract base class for restrictions.
	/// </summary>
	public abstract class Restriction
	{
		private bool _isSetup = false;

		/// <summary>
		/// Excluded from XML serialization, so a deserialized restriction always starts unvalidated
		/// and unset.
		/// </summary>
		[XmlIgnore]
		protected bool IsValid = false;

		/// <summary>
		/// Gets a description of the restriction.
		/// </summary>
		public abstract string Description
		{
			get;
		}

		/// <summary>
		/// Gets data string used for signing the license.
		/// </summary>
		[XmlIgnoreAttribute()]
		public abstract string SignData
		{
			get;
		}

		/// <summary>
		/// Gets the version of the license this restriction
		/// is valid in.
		/// </summary>
		/// <value>The required license version.</value>
		public abstract int RequiredLicenseVersion
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is setup.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is setup; otherwise, <c>false</c>.
		/// </value>
		[XmlIgnoreAttribute()]
		protected bool IsSetup
		{
			get{ return _isSetup; }
		}

		/// <summary>
		/// Setups the restriction, preparing it for use.
		/// </summary>
		protected virtual void Setup()
		{
			_isSetup = true;
		}

		/// <summary>
		/// Validates this restriction. The restriction is responsible for checking that the requested
		/// function can be carried out based on this restriction. IF not, the implementing restriction
		/// must throw an appropriate exception.
		/// </summary>
		public void Validate()
		{
			// Setup runs once per instance, before the first InternalValidate, and every later
			// call only re-runs InternalValidate. The flag is also set here, so an override that
			// skips base.Setup still runs only once.
			if(!IsSetup)
			{
				Setup();
				_isSetup = true;
			}
			InternalValidate();
		}

		/// <summary>
		/// Must throw when the requested function is not allowed; returning normally means the
		/// restriction passes.
		/// </summary>
		protected abstract void InternalValidate();
	}
}
