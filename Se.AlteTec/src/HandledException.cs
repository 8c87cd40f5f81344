using System;

namespace Se.AlteTec {
	/// <summary>
	/// This exception specifies that the inner exception has already been shown
	/// to the user, thus will not be shown again, since this exception works
	/// as a "sieve" indicating "no more exception handling needed".
	/// </summary>
	public class HandledException : ApplicationException {
		
		/// <summary>
		/// Creates a new instance of this exception.
		/// </summary>
		/// <param name="innerException"></param>
		public HandledException(Exception innerException) : base(null, innerException) {
		}
	}
}
