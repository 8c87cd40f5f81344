using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Se.AlteTec.License
{
	#region Public Classes

	/// <summary>
	/// The License class is used to validate licenses at runtime.
	/// </summary>
	public class LicenseRuntime
	{
		/// <summary>
		/// Filled on first read of DefaultPublicKey and then reused. The read is not locked, so two
		/// threads can each load the key before one of them wins the field.
		/// </summary>
		private static RSA _defaultPublicKey;
		/// <summary>
		/// The default public key used for validation.
		/// If the public key cannot be found.
		/// </summary>
		public static RSA DefaultPublicKey
		{
			get
			{
				// A failed load throws and leaves the field null, so the next read tries the
				// embedded resource again.
				if (_defaultPublicKey == null)
				{
					_defaultPublicKey = GetPublicKey(typeof (LicenseRuntime).Assembly,
					                                 LicenseSettingsAttribute.DefaultPublicKeyResource);
				}
				return _defaultPublicKey;
			}
		}

		/// <summary>
		/// Validate if the license for the calling assembly and specific licenseName is valid.
		/// </summary>
		/// <exception cref="LicenseException">The license was not valid.</exception>
		/// <param name="licenseName">Specify the name of the license you want to validate, if no name is specified, the assemblies default license name will be used.</param>
		public static void ValidateLicense(string licenseName)
		{
			// Empty has a null LicenseName, so it compares equal to any validation whose name is
			// null. The check below uses that equality to mean "no cached result".
			LicenseValidation licenseValidation = LicenseValidation.Empty;
			// A null licenseName skips the cache lookup, so every call without a name reads and
			// verifies the file again. The result is still stored under the attribute's default
			// name.
			if (licenseName != null && _licenseValidations[licenseName] != null)
			{
				licenseValidation = (LicenseValidation) _licenseValidations[licenseName];
			}
			//Revalidate on first time, and then when the last validation has expired.
			if (licenseValidation == LicenseValidation.Empty || licenseValidation.Expires < DateTime.Now)
			{
				//Get settings from calling assembly.
				Assembly assembly = Assembly.GetCallingAssembly();
				LicenseSettingsAttribute settingsAttribute = GetLicenseSettingsAttribute(assembly);

				//Get publicKeyXml from this assembly.
				Assembly thisAssembly = typeof (LicenseRuntime).Assembly;
				RSA publicKey = GetPublicKey(thisAssembly, settingsAttribute.PublicKeyResource);

				if (licenseName == null)
					licenseName = settingsAttribute.LicenseName;
				LicenseData data = GetLicenseData(settingsAttribute.FileName, licenseName);

				// A license file written for a newer runtime is refused before the signature is
				// checked. For example, data version 5 against runtime version 4 throws.
				if (data.LicenseVersionNumber > LicenseRuntimeVersion)
				{
					throw new LicenseException("License for " + licenseName +
					                           " is only valid for LicenseRuntime v" +
					                           data.LicenseVersionNumber +
					                           ".0 or newer. (This application has LicenseRuntime v" +
					                           LicenseRuntimeVersion +
					                           ".0) Please update your " + licenseName +
					                           " software to the latest version.");
				}

				// Validate throws on a bad license, so the line that caches the result below runs
				// only after a successful check.
				data.Validate(publicKey);

				// The cached entry expires IntervalBetweenLicenseChecks after now. Until then,
				// calls with this name return at once without touching the file. The Hashtable
				// write is not locked.
				_licenseValidations[licenseName] = new LicenseValidation(licenseName);
			}
		}

		/// <summary>
		/// Get the LicenseData from the license file, for the specified license name.
		/// </summary>
		/// <remarks>
		/// The LicenseData is returned for the calling assembly.
		/// Defined in the calling assembly with a LicenseSettingsAttribute.
		/// </remarks>
		/// <param name="licenseName">Specify the name of the license you want to validate, if no name is specified, the assemblies default license name will be used.</param>
		/// <returns>The license</returns>
		public static LicenseData GetLicenseData(string licenseName)
		{
			//Get settings from calling assembly.
			Assembly callingAssembly = Assembly.GetCallingAssembly();
			// Unlike ValidateLicense, this only reads the data. It checks neither the signature
			// nor the version.
			LicenseSettingsAttribute settingsAttribute = GetLicenseSettingsAttribute(callingAssembly);
			if (licenseName == null)
				licenseName = settingsAttribute.LicenseName;
			LicenseData data = GetLicenseData(settingsAttribute.FileName, licenseName);
			return data;
		}

		private static RSA GetPublicKey(Assembly assembly, string publicKeyResource)
		{
			string publicKeyXml;
			if (publicKeyResource.StartsWith("file://"))
			{
				// These streams are not in a using block, so an exception in ReadToEnd leaves the
				// file open until finalization.
				FileStream fileStream = new FileStream(publicKeyResource.Substring(7), FileMode.Open);
				StreamReader fileReader = new StreamReader(fileStream);
				publicKeyXml = fileReader.ReadToEnd();
				fileReader.Close();
			}
			else
			{
				try
				{
					// GetManifestResourceStream returns null for an unknown name. StreamReader
					// then throws, and that error is wrapped here as a LicenseException.
					StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(publicKeyResource));
					publicKeyXml = reader.ReadToEnd();
					reader.Close();
				}
				catch (Exception exception)
				{
					throw new LicenseException("Cannot get publicKey resource from assembly\nAssembly:" + assembly.FullName +
					                           "\npublicKeyResource:" + publicKeyResource + "\n", exception);
				}
			}

			CspParameters cspParameters = new CspParameters();
			// UseMachineKeyStore selects the machine key store rather than the user profile, so no
			// user profile needs to be loaded.
			cspParameters.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider(cspParameters);
			// Only the public parameters are expected here. The key can verify signatures but not
			// sign.
			publicKey.FromXmlString(publicKeyXml);
			return publicKey;
		}

		/// <summary>
		/// Returns null only for a null assembly. A missing attribute or more than one attribute
		/// throws instead.
		/// </summary>
		private static LicenseSettingsAttribute GetLicenseSettingsAttribute(Assembly assembly)
		{
			if (assembly == null)
			{
				return null;
			}

			LicenseSettingsAttribute[] attributes =
				assembly.GetCustomAttributes(typeof (LicenseSettingsAttribute), false) as LicenseSettingsAttribute[];
			if (attributes == null || attributes.Length == 0)
            {
                throw new LicenseException("The assembly is missing license information. Use the LicenseSettingsAttribute to define these.\nAssembly:" +
								   assembly.FullName + "\n");
            }
            if (attributes.Length != 1)
            {
                throw new LicenseException("The assembly must have exactly one LicenseSettingsAttribute, this has " +
								   attributes.Length + ".\nAssembly:" + assembly.FullName + "\n");
            }

			return attributes[0];
		}

		private static LicenseData GetLicenseData(string licenseFileName, string licenseName)
		{
			// A relative license path is resolved against the application base directory, not the
			// current working directory.
			if (!Path.IsPathRooted(licenseFileName))
			{
				licenseFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, licenseFileName);
			}
			
			FileInfo fileInfo = new FileInfo(licenseFileName);
			if (!fileInfo.Exists)
            {
                throw new LicenseException("License file " + licenseFileName + " for " + licenseName + " is missing");
            }
			
			LicenseFile licenses;
			try
			{
				licenses = LicenseFile.GetFromXmlFile(fileInfo.FullName);
			}
			catch (Exception exception)
			{
				// Any parse failure becomes a LicenseException that carries the inner message and
				// stack trace in its text.
				throw new LicenseException("Error reading licenseFile " + licenseFileName + " for " + licenseName + Environment.NewLine + exception.Message + Environment.NewLine + exception.StackTrace, exception);
			}

			// A null entry for the name means the file holds no license with that name, which is
			// reported as its own error.
			LicenseData data = licenses[licenseName];
			if (data == null)
            {
                throw new LicenseException("No license found for " + licenseName + " in " + licenseFileName);
            }
			return data;
		}
        
        private static Hashtable _licenseValidations = new Hashtable();

        /// <summary>
        /// Compared with LicenseVersionNumber in the file. License data with a higher number is
        /// rejected.
        /// </summary>
        private static int LicenseRuntimeVersion = 4;
    }

    /// <summary>
	/// Used to hard code Licensing settings in an assembly using attributes.
	/// </summary>
	/// <example>[assembly:LicenseSettings("BeldaviaCoreLibraryEnterprise")]</example>
	public sealed class LicenseSettingsAttribute : Attribute
	{
		#region Private Members

		private string _filename = DefaultFilename;
		/// <summary>
		/// When left null, ValidateLicense and GetLicenseData must be given an explicit
		/// licenseName, or the file lookup is done with a null name.
		/// </summary>
		private string _licenseName = null;
		private string _publicKeyResource = DefaultPublicKeyResource;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseSettingsAttribute"/> class.
		/// </summary>
		public LicenseSettingsAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseSettingsAttribute"/> class.
		/// </summary>
		/// <param name="licenseName">Name of the license.</param>
		public LicenseSettingsAttribute(string licenseName)
		{
			_licenseName = licenseName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseSettingsAttribute"/> class.
		/// </summary>
		/// <param name="licenseName">Name of the license.</param>
		/// <param name="filename">The filename.</param>
		public LicenseSettingsAttribute(string filename, string licenseName)
		{
			_filename = filename;
			_licenseName = licenseName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseSettingsAttribute"/> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="licenseName">Name of the license.</param>
		/// <param name="publicKeyResource">The public key resource.</param>
		public LicenseSettingsAttribute(string fileName, string licenseName, string publicKeyResource)
		{
			_filename = fileName;
			_licenseName = licenseName;
			_publicKeyResource = publicKeyResource;
		}

		#endregion

		#region Constants

		/// <summary>
		/// The default filename that will be used to get license information from.
		/// </summary>
		public const string DefaultFilename = "beldaviaLicense.config";

		/// <summary>
		/// The default public key resource that will be used if none is specified.
		/// </summary>
		public const string DefaultPublicKeyResource = "Se.AlteTec.License.publicKey.xml";

		#endregion

		#region Public Properties

		/// <summary>
		/// Specify the filename of the file to get license information from.
		/// </summary>
		public string FileName
		{
			get { return _filename; }
			set { _filename = value; }
		}

		/// <summary>
		/// Specify the license name that will be used.
		/// </summary>
		public string LicenseName
		{
			get { return _licenseName; }
			set { _licenseName = value; }
		}

		/// <summary>
		/// Specify the filename to the public key to use.
		/// </summary>
		public string PublicKeyResource
		{
			get { return _publicKeyResource; }
			set { _publicKeyResource = value; }
		}

		#endregion
	}

	/// <summary>
	/// A cache record holding when a license next needs checking. Equality looks only at
	/// LicenseName and ignores Expires.
	/// </summary>
	public struct LicenseValidation
	{
		/// <summary>
		/// Fifteen minutes between full checks of the same license name.
		/// </summary>
		private static TimeSpan IntervalBetweenLicenseChecks = new TimeSpan(0, 15, 0);
		/// <summary>
		/// The default value, with a null name and DateTime.MinValue, so it always counts as
		/// expired.
		/// </summary>
		public readonly static LicenseValidation Empty;

		public DateTime Expires;
		public string LicenseName;

		public LicenseValidation(string licenseName)
		{
			LicenseName = licenseName;
			// Uses local time. ValidateLicense compares against DateTime.Now, so a clock change
			// can shorten or lengthen the wait.
			Expires = DateTime.Now.Add(IntervalBetweenLicenseChecks);
		}

		public override int GetHashCode()
		{
			if (LicenseName == null)
				return 0;
			return LicenseName.GetHashCode();
		}

		/// <summary>
		/// Two validations for the same name are equal even when their expiry times differ.
		/// </summary>
		public static bool operator ==(LicenseValidation a, LicenseValidation b)
		{
			return a.LicenseName == b.LicenseName;
		}

		public static bool operator !=(LicenseValidation a, LicenseValidation b)
		{
			return !(a == b);
		}

		public override bool Equals(object a)
		{
			return (a is LicenseValidation) && (this == (LicenseValidation) a);
		}
	}

	#endregion
}
