/*
 * Collects the response as decoded text in a StringBuilder instead of passing it on. When Flush or
 * Close runs, the filter writes that text to the base stream through the StreamWriter, with
 * TagText placed before the last </body> when the position is BeforeBodyEnd. The buffer is emptied
 * after each flush. A flush in the middle of a response therefore searches only the text that
 * arrived since the previous flush.
 */
using System;
using System.IO;
using System.Text;
using System.Web;

namespace Se.AlteTec.Web
{
	/// <summary>
	/// Output filter that buffers the response and writes a text at the
	/// configured position of the HTML document when it is flushed.
	/// </summary>
	public class HttpDocumentTaggerFilter : HttpOutputFilter
	{

		private StreamWriter writer;
		
		//server object for execution of taghandlers
		private HttpServerUtility server;
		//contains htmloutput
		private StringBuilder str = new StringBuilder();
		private Encoding encoding = new System.Text.UTF8Encoding();
		// keeps the bytes of a character that a Write call cut, for the next call
		private Decoder decoder;

		private HtmlDocumentPosition TagPosition;
		private string TagText = null;
		
		#region Contructors

		/// <summary>
		/// Filter Constructor
		/// </summary>
		/// <param name="baseStream"></param>
		/// <param name="encoding"></param>
		/// <param name="server"></param>
		/// <param name="text"></param>
		/// <param name="position"></param>
		public HttpDocumentTaggerFilter(Stream baseStream,Encoding encoding,HttpServerUtility server, string text, HtmlDocumentPosition position):base(baseStream)
		{
			this.encoding = encoding;
			// The decoder is stateful, so a multibyte character split between Write calls still
			// decodes. For example, if UTF-8 "é" arrives as C3 in one call and A9 in the next, the
			// first call adds no char and the second adds "é".
			this.decoder = encoding.GetDecoder();
			this.server=server;
			writer = new StreamWriter(baseStream, encoding);
			this.TagPosition = position;
			this.TagText = text;
		}

		#endregion

		#region Methods

		/// <summary>
		/// All requests to write are sent here and added to the string builder.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		public override  void Write(byte[] buffer, int offset, int count)
		{
			char[] chars = new char[decoder.GetCharCount(buffer, offset, count)];
			str.Append(chars, 0, decoder.GetChars(buffer, offset, count, chars, 0));
		}

		/// <summary>
		/// Called at the end to close the filter
		/// </summary>
		public override void Close() 
		{
			// Flushing first sends the buffered text out before the writer and its stream close.
			Flush();
			writer.Close();
		}

		/// <summary>
		/// Called to flush the filter.
		/// All HTML output will be sent from here to the client.
		/// </summary>
		public override void Flush() 
		{
			ParseData();
			writer.Flush();
		}

		/// <summary>
		/// Writes the buffered output with the tag text inserted at its position
		/// and empties the buffer.
		/// </summary>
		private void ParseData()
		{
			string str = this.str.ToString();

			int tagLocation;

			switch(TagPosition)
			{
				case HtmlDocumentPosition.BeforeBodyEnd:
					// The search runs on a lowered copy so any casing of the tag matches.
					// LastIndexOf picks the final closing tag. For "<body>x</body>" the index is
					// 7, so the output is "<body>x", then TagText, then "</body>".
					tagLocation = str.ToLower().LastIndexOf("</body>");
					if (tagLocation >= 0)
					{
						if (tagLocation > 0)
						{
							writer.Write(str.Substring(0,tagLocation));
						}
						writer.Write(TagText);
						if(tagLocation < str.Length)
						{
							writer.Write(str.Substring(tagLocation));
						}
					}
					else
					{
						// Without a closing body tag the text passes through unchanged and TagText
						// is left out.
						writer.Write(str); //faulttollerance, no body end tag found, no tag.
					}
					break;
				default :
					this.writer.Write(str);
					break;
			}
			// Clearing the buffer stops the next Flush or Close from writing the same text again.
			this.str.Remove(0, this.str.Length);
		}
		#endregion
	}
}
