/*
 * Exception type for license errors, with the usual constructors for no message, a message, a
 * message plus inner exception, and serialized data; GetObjectData only delegates to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Se.AlteTec.License
{
	public class LicenseException : ApplicationException
	{
		public LicenseException()
		{
		}

		public LicenseException(string message, Exception innerException) : base (message, innerException)
		{
		}

		public LicenseException(string message) : base (message)
		{
		}

		public LicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
		}
	}
}
