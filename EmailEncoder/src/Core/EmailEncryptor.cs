/*
 * Encrypts and decrypts text with AES, rebuilding the key and IV on each call from the
 * EmailEncryptorKey setting and a salt through Rfc2898DeriveBytes. EncryptText(string) makes a
 * random salt, encrypts the UTF-8 bytes and returns both together; DecryptText needs that same
 * salt to derive the same key and IV.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EmailEncoder.Core
{
	/// <summary>
	/// Encrypts links with AES; the key comes from the EmailEncryptorKey setting and a salt that
	/// each text gets anew.
	/// </summary>
	public static class EmailEncryptor
	{
		private const int SaltLength = 16;

		public static byte[] GenerateSalt()
		{
			byte[] salt = new byte[SaltLength];
			using (RandomNumberGenerator generator = new RNGCryptoServiceProvider())
			{
				generator.GetBytes(salt);
			}
			return salt;
		}

		/// <summary>
		/// Encrypts the text with a new salt.
		/// </summary>
		public static EncryptedData EncryptText(string text)
		{
			EncryptedData data = new EncryptedData();
			data.Salt = GenerateSalt();
			// The salt must be stored with the data, or decryption cannot rebuild the key.
			data.Data = EncryptText(data.Salt, text);
			return data;
		}

		public static byte[] EncryptText(byte[] salt, string text)
		{
			using (Aes aes = CreateAes(salt))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return encryptor.TransformFinalBlock(plain, 0, plain.Length);
			}
		}

		public static string DecryptText(EncryptedData data)
		{
			using (Aes aes = CreateAes(data.Salt))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data.Data, 0, data.Data.Length));
			}
		}

		private static Aes CreateAes(byte[] salt)
		{
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(EmailEncoderModuleConfiguration.Instance.EmailEncryptorKey, salt, 1000);
			Aes aes = Aes.Create();
			// The key takes the first 32 bytes and the IV the next 16 of one derived stream, so
			// reordering these two calls breaks decryption of stored data.
			aes.Key = key.GetBytes(32);
			aes.IV = key.GetBytes(16);
			return aes;
		}
	}
}
