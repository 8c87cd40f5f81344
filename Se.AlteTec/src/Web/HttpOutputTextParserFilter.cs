using System.IO;
using System.Text;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Output filter that decodes the response into text and hands it to ParseText. Text is held
	/// back from the last '&lt;' on, so ParseText always gets whole tags and the whole content between
	/// them; the rest is parsed when the filter closes.
	/// </summary>
	public abstract class HttpOutputTextParserFilter : HttpOutputFilter
	{
		private readonly Encoding _encoding;
		private readonly Decoder _decoder;
		private readonly StringBuilder _buffer = new StringBuilder();

		protected HttpOutputTextParserFilter(Stream baseStream, Encoding encoding) : base(baseStream)
		{
			_encoding = encoding;
			_decoder = encoding.GetDecoder();
		}

		public Encoding Encoding
		{
			get { return _encoding; }
		}

		protected abstract string ParseText(string text);

		/// <summary>
		/// Called after the last text is parsed and written, before the stream closes.
		/// </summary>
		protected virtual void BeforeClose()
		{
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			char[] chars = new char[_decoder.GetCharCount(buffer, offset, count)];
			int length = _decoder.GetChars(buffer, offset, count, chars, 0);
			_buffer.Append(chars, 0, length);
		}

		/// <summary>
		/// Writes text to the response as it is, without parsing it.
		/// </summary>
		public void Write(string text)
		{
			byte[] bytes = _encoding.GetBytes(text);
			BaseStream.Write(bytes, 0, bytes.Length);
		}

		public override void Flush()
		{
			Flush(false);
		}

		/// <summary>
		/// Parses and writes the buffered text; all of it when parseAll is set, else only up to the
		/// last '&lt;'.
		/// </summary>
		protected void Flush(bool parseAll)
		{
			string text = _buffer.ToString();
			int length = parseAll ? text.Length : text.LastIndexOf('<');
			if (length > 0)
			{
				_buffer.Remove(0, length);
				Write(ParseText(text.Substring(0, length)));
			}
			BaseStream.Flush();
		}

		public override void Close()
		{
			Flush(true);
			BeforeClose();
			base.Close();
		}
	}
}
