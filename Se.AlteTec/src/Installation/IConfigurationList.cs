using System;

namespace Se.AlteTec.Installation {
	/// <summary>
	/// Summary description for IConfigurationList.
	/// </summary>
	public interface IConfigurationList {
		/// <summary>
		/// Retrieves a value corresponding to a key.  If key is not found defaultvalue gets returned.
		/// </summary>
		/// <param name="key">String key to get value for.</param>
		/// <param name="defaultValue">Value returned if key is not found.</param>
		/// <returns>Value corresponding to key</returns>
		string this[string key, string defaultValue] {get;}

		/// <summary>
		/// Retrieves a value corresponding to a key.  If key is not found the empty string gets returned.
		/// </summary>
		/// <param name="key">String key to get value for.</param>
		/// <returns>Value corresponding to key</returns>
		string this[string key] {get;}
	}
}
