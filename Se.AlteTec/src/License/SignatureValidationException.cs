using System;
using System.Runtime.Serialization;

namespace Se.AlteTec.License
{
	#region SignatureNotValidException

	/// <summary>
	/// The exception that is thrown when the signature is not valid,
	/// said another way, the license data was wrong.
	/// </summary>
    [Serializable]
	public class SignatureNotValidException : LicenseException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureNotValidException"/> class.
		/// </summary>
		public SignatureNotValidException()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureNotValidException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public SignatureNotValidException(string message)
			: base(message)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureNotValidException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		public SignatureNotValidException(string message, Exception innerException)
            : base(message, innerException)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureNotValidException"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		public SignatureNotValidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignatureNotValidException"/> class.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		public SignatureNotValidException(string format, params object[] args)
            : this(String.Format(format, args))
		{}

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // No fields are added, so this override only passes through to the base.
            base.GetObjectData(info, context);
        }

        #endregion
    }

	#endregion

	#region ValidationException

	/// <summary>
	/// This exception is thrown when validation fails, that is when the license is not
	/// valid. That is that license has either expired or is accessed by a user from the wrong
	/// domain. We also validate the serial number.
	/// </summary>
    [Serializable]
    public class ValidationException : LicenseException
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationException"/> class.
		/// </summary>
		public ValidationException()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public ValidationException(string message)
            : base(message)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ValidationException(string message, Exception innerException)
            : base(message, innerException)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationException"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		public ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationException"/> class.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		public ValidationException(string format, params object[] args)
            : this(String.Format(format, args))
		{}

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // No fields are added, so this override only passes through to the base.
            base.GetObjectData(info, context);
        }

        #endregion
    }

	#endregion
}
