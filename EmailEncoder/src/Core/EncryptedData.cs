/*
 * Holds a salt and an encrypted payload as raw bytes, either set directly or decoded from two
 * base64 strings.
 */
using System;

namespace EmailEncoder.Core {
	public class EncryptedData {
		public byte[] Salt;
		public byte[] Data;

		public EncryptedData() {}

		public EncryptedData(string saltString, string encryptedText) {
			if (saltString == null) {
				throw new ArgumentNullException("saltString");
			}

			if (encryptedText == null) {
				throw new ArgumentNullException("encryptedText");
			}
			// Null input throws ArgumentNullException, and malformed base64 is rethrown as an
			// ApplicationException that carries the offending string and the original exception.
			try {
				Salt = Convert.FromBase64String(saltString);
			} catch (Exception ex) {
				throw new ApplicationException("Cannot convert salt from base64 string. '" + saltString + "'", ex);
			}

			try {
				Data = Convert.FromBase64String(encryptedText);
			} catch (Exception ex) {
				throw new ApplicationException("Cannot convert data from base64 string. '" + encryptedText + "'", ex);
			}
		}
	}
}
