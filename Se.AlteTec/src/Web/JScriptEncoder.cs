using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Encodes text so that it can be decoded again on the server or by a script in the browser:
	/// each byte of the text in Encoding is xor-ed with a key and written as two hex digits.
	/// </summary>
	public class JScriptEncoder
	{
		private const int Key = 0x5A;
		private Encoding _encoding;

		public JScriptEncoder(Encoding encoding)
		{
			_encoding = encoding;
		}

		public Encoding Encoding
		{
			get { return _encoding; }
			set { _encoding = value; }
		}

		public string Encrypt(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.GetBytes(text))
				sb.Append((b ^ Key).ToString("x2"));
			return sb.ToString();
		}

		public string Decrypt(string text)
		{
			byte[] bytes = new byte[text.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte) (Convert.ToByte(text.Substring(i * 2, 2), 16) ^ Key);
			return Encoding.GetString(bytes);
		}

		/// <summary>
		/// A script that decodes the encoded script in the browser and runs it.
		/// </summary>
		public string GenerateDecryptScript(string script)
		{
			return "eval((function(s){var r='';for(var i=0;i<s.length;i+=2){r+='%'+('0'+(parseInt(s.substr(i,2),16)^" + Key
				+ ").toString(16)).slice(-2);}return " + (Encoding is UTF8Encoding ? "decodeURIComponent" : "unescape")
				+ "(r);})('" + Encrypt(script) + "'));";
		}

		/// <summary>
		/// Drops blank lines and the white space that starts and ends each line.
		/// </summary>
		public static string CompressJScript(string script)
		{
			return Regex.Replace(script, @"[ \t]*(?:\r?\n[ \t]*)+", "\n").Trim();
		}
	}
}
