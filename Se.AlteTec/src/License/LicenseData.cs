/*
 * Holds one license's fields, serialized as XML, and signs or verifies them with RSA. The signed
 * content is a string built from the name, id, version, metadata and each restriction's SignData.
 * That string is hashed with SHA1 and signed with PKCS#1 v1.5, and the Base64 result is kept in
 * SignHash. GenerateSignature must run after every field is final, because any later change alters
 * the hash. Validate checks that signature first, then has each restriction validate itself.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Se.AlteTec.Xml;

namespace Se.AlteTec.License
{
	/// <summary> Used for serialization.</summary>
	public class LicenseData
	{	
		[XmlAttribute("licenseId")]
		public int     LicenseId              = -1;		

		[XmlAttribute("name")]
		public string  Name;

		[XmlAttribute("licenseVersionNumber")]
		public int LicenseVersionNumber
		{
			// Raises the stored version to the highest RequiredLicenseVersion among the
			// restrictions and writes it back, so the result never drops below an earlier read or
			// set value. Example: the default 1 with a DeveloperRestriction (2) and an
			// IPAddressRestriction holding two addresses (4) gives 4.
			get 
			{
				for (int i=0; i<Restrictions.Count; i++)
				{
					Restriction restriction = Restrictions[i];
					_licenseVersionNumber = Math.Max(_licenseVersionNumber, restriction.RequiredLicenseVersion);
				}

				return _licenseVersionNumber;				
			}
			set { _licenseVersionNumber = value;}
		}

		private int _licenseVersionNumber = 1;

		/// <summary> All sorts of meta data about the license. The metadata is not validated, 
		/// it's purely informative. </summary>
		public XMLSerializableDictionary MetaData 
		{
			get 
			{ 
				// Created on first read, so callers never get null and can add entries directly.
				if (_metaData == null) 
					_metaData = new XMLSerializableDictionary(); 
				return _metaData; 
			}
		}
		private XMLSerializableDictionary _metaData;

		/// <summary> The restrictions</summary>
		public RestrictionList Restrictions
		{
			get { return _restrictions; }
			set { _restrictions = value; }
		}
		private RestrictionList _restrictions = new RestrictionList();

		public string SignHash;

		private static XmlSerializer Serializer
		{
			get 
			{
				// Built once on first use, with RestrictionList's attribute overrides, and then
				// shared by every instance.
				if (_serializer == null)			
					_serializer = new XmlSerializer(typeof(LicenseData), RestrictionList.XmlAttributeOverrides);				
				return _serializer;
			}
		}

		private static XmlSerializer _serializer = null;

		/// <summary> The hash value of all internal values of the license</summary>
		public byte[] SignDataHash
		{
			get 
			{	
				// The hash is recomputed on every read from the current field values.
				SHA1Managed sha = new SHA1Managed();
				byte[] hashValue = Encoding.UTF8.GetBytes(SignData);
				return sha.ComputeHash(hashValue);
			}
		}		

		private string SignData
		{
			get
			{
				// Example: name "A", id 5 and a single DeveloperRestriction (version 2) give "A" +
				// "&5&" + "&2&" + "DeveloperRestriction:Yes&", which is
				// "A&5&&2&DeveloperRestriction:Yes&".
				string signData = Name;

				// The id is added only when it is positive, and the version only when it is above
				// 1, each wrapped in '&'.
				if (LicenseId > 0) signData += "&" + LicenseId + "&";
				if (LicenseVersionNumber > 1) signData += "&" + LicenseVersionNumber + "&";

				for (int i=0; i<MetaData.Count; i++)
				{		
					XMLSerializableDictionaryItem item = MetaData[i];
					signData += item.Key + "=" + item.Value + "&";
				}

				for (int i=0; i<Restrictions.Count; i++)
				{		
					Restriction restriction = Restrictions[i];
					signData += restriction.SignData + "&";
				}

				return signData;
			}
		}

		/// <summary> Returns true if the licensee only uses a developer licnese </summary>
		public bool IsDeveloperLicense
		{
			get 
			{ 
				for (int i=0; i<Restrictions.Count; i++)
				{		
					Restriction restriction = Restrictions[i];
					if (restriction is RestrictionTypes.DeveloperRestriction) return true;
				}
						  
				return false;
			}				
		}

		/// <summary> Returns true if the licensee only uses a demo license </summary>
		public bool IsDemoLicense
		{
			get 
			{ 
				for (int i=0; i<Restrictions.Count; i++)
				{		
					Restriction restriction = Restrictions[i];
					if (restriction is RestrictionTypes.DemoRestriction) return true;
				}
						  
				return false;
			}				
		}

		/// <summary>
		/// Restrictions are checked only after the signature passes. A SignatureNotValidException
		/// is rethrown as is. Any other LicenseException is replaced by one whose message starts
		/// with the license name, without the original as the inner exception. Exceptions of other
		/// types pass through unwrapped.
		/// </summary>
		public void Validate(RSA publicKey)
		{		
			try 
			{
				ValidateSignature(publicKey);

				for (int i=0; i<Restrictions.Count; i++)
				{		
					Restriction restriction = Restrictions[i];
					restriction.Validate();
				}
			}
			catch (SignatureNotValidException)
			{
				throw;
			}
			catch (LicenseException e)
			{
				throw new LicenseException(string.Format("Error validating license for {0}. {1}", Name, e.Message));
			}
		}

		/// <summary>
		/// Validates the signature of a license
		/// </summary>
		public void ValidateSignature(RSA publicKey)
		{
			RSAPKCS1SignatureDeformatter f = new RSAPKCS1SignatureDeformatter(publicKey);
			f.SetHashAlgorithm("SHA1");

			// Throws if SignHash is null or not valid Base64, before any verification takes place.
			byte[] signature = Convert.FromBase64String(SignHash);
			byte[] hashValue = SignDataHash;

			if (!f.VerifySignature(hashValue, signature))
				throw new SignatureNotValidException(string.Format("The signature of the license for {0} is not valid", Name));				
		}

		/// <summary>
		/// Generates a signature of the license
		/// </summary>
		public void GenerateSignature(RSA key)
		{
			RSAPKCS1SignatureFormatter f = new RSAPKCS1SignatureFormatter(key);
			f.SetHashAlgorithm("SHA1");

			byte[] hashValue = SignDataHash;			
			// Signs the SHA1 hash of SignData; the result is readable by ValidateSignature only if
			// no field changes afterwards.
			byte[] signature = f.CreateSignature(hashValue);

			SignHash = Convert.ToBase64String(signature);			
		}

		/// <summary>
		/// Exports the license to an xml format
		/// </summary>
		public string SaveToXmlString()
		{
			StringWriter sw = new StringWriter();
			XmlWriter writer = new XmlTextWriter(sw);
			Serializer.Serialize(writer, this);
			// Closing the writer flushes it, so the StringWriter holds the full document before it
			// is read.
			writer.Close();
			return sw.ToString();
		}

		/// <summary>
		/// Loads the license from an xmlstring
		/// </summary>
		public static LicenseData LoadFromXml(string xml)
		{
			StringReader sr = new StringReader(xml);
			XmlTextReader reader = new XmlTextReader(sr);
			// A null resolver stops the reader from fetching external resources, such as DTDs,
			// while parsing.
			reader.XmlResolver = null;

			LicenseData licData = (LicenseData) Serializer.Deserialize(reader);
			reader.Close();
			return licData;
		}
	}
}
