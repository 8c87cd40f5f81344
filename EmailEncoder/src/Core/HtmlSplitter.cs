using System;
using System.Collections;
using System.Text.RegularExpressions;
using Se.AlteTec.Text;

namespace EmailEncoder.Core {
	/// <summary>
	/// Splits HTML into Tag, Content and Ignored segments; concatenating all of them gives back the
	/// input.
	/// </summary>
	public class HtmlSplitter {
		private const RegexOptions DefaultOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline;

		private GroupToken _tagGroupToken;
		private StringTokenizer _tagTokenizer;

		private StringTokenizer TagTokenizer {
			get {
				if (_tagTokenizer == null) {
					_tagTokenizer = new StringTokenizer();
					_tagGroupToken = new GroupToken("<", ">", true);
					var notParsableGroupAttributeDouble =
						new GroupToken("(?<=<[^>]*)\"[^\"]*\"", true, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
					var notParsableGroupAttributeSingle =
						new GroupToken("(?<=<[^>]*)'[^']*'", true, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);


					notParsableGroupAttributeDouble.PossibleParentGroups.Add(_tagGroupToken);
					notParsableGroupAttributeSingle.PossibleParentGroups.Add(_tagGroupToken);
					_tagTokenizer.GroupingTokens.Add(notParsableGroupAttributeSingle);
					_tagTokenizer.GroupingTokens.Add(notParsableGroupAttributeDouble);
					_tagTokenizer.GroupingTokens.Add(_tagGroupToken);
				}
				return _tagTokenizer;
			}
		}

		/// <summary>
		/// Helper class to help parse html
		/// </summary>		
		public class ParserHelper {
			private readonly string _text;
			/// <summary>
			/// The index starts at -1 so that the first call to Next moves to position 0.
			/// </summary>
			private int _index = -1;
			private int _start;
			private readonly ArrayList _list;

			public ArrayList List {
				get { return _list; }
			}

			public string UnparsedText {
				get {
					if (_start < _text.Length) {
						return _text.Substring(_start);
					}
					return string.Empty;
				}
			}

			public char Current {
				get { return _text[_index]; }
			}

			public ParserHelper(string text, ArrayList list) {
				if (text == null) {
					throw new ArgumentNullException("text");
				}

				if (list == null) {
					throw new ArgumentNullException("list");
				}
				_text = text;
				_list = list;
			}

			public bool Next() {
				_index++;
				return _index < _text.Length;
			}

			public bool IsMatch(string pattern) {
				return IsMatch(pattern, 0);
			}

			/// <summary>
			/// checks if the current position + offset matches pattern
			/// </summary>
			/// <param name="pattern">the pattern to match</param>
			/// <param name="offset">offset from current position to start match</param>
			/// <returns>true if match, false if not</returns>
			public bool IsMatch(string pattern, int offset) {
				int pos = _index + offset;
				if ((pattern == null) || (pos < 0)) {
					return false;
				}

				// A simple matcher: characters compare case-insensitively, and \b is a word
				// boundary that consumes no text. Position 0 and the end of text count as
				// boundaries.
				int p = pos;
				for (int i = 0; i < pattern.Length; i++) {
					if (pattern[i] == '\\') {
						i++;
						// A pattern ending in a lone backslash would read past its end and throw.
						char c = pattern[i];
						switch (c) {
							case 'b':
								if (p == 0 || p >= _text.Length) {
									continue;
								}
								char b1 = _text[p - 1];
								char b2 = _text[p];
								if (char.IsLetterOrDigit(b1) != char.IsLetterOrDigit(b2)) {
									continue;
								} else {
									return false;
								}
							default:
								break;
						}
					}
					if (p >= _text.Length) {
						return false;
					}
					char pat = pattern[i];
					if ((_text[p] != pat) && (char.ToLower(_text[p]) != char.ToLower(pat))) {
						return false;
					}
					p++;
				}

				return true;
			}

			/// <summary>
			/// Matches pattern, relative to current position, and adds segment to list if a match occurs
			/// </summary>
			/// <param name="pattern">pattern to match</param>
			/// <param name="offset">offset to match from current position</param>
			/// <param name="segmentType">Type of segment to add</param>
			/// <returns>true if there's a match, false otherwise</returns>
			public bool MatchAndAdd(string pattern, int offset, HtmlSegmentType segmentType) {
				if (!IsMatch(pattern, offset)) {
					return false;
				}
				Add(segmentType, pattern.Length + offset);
				return true;
			}

			/// <summary>
			/// Matches pattern, relative to current position, and adds segment to list if a match occurs.
			/// The character on current position is included in the prior segment.
			/// </summary>
			/// <param name="pattern">pattern to match</param>
			/// <param name="offset">offset to match from current position</param>
			/// <param name="segmentType">Type of segment to add</param>
			/// <returns>true if there's a match, false otherwise</returns>
			public bool MatchAndAddPrior(string pattern, int offset, HtmlSegmentType segmentType) {
				if (!IsMatch(pattern, offset)) {
					return false;
				}
				AddExcludingCurrent(segmentType);
				// Jumps past the matched pattern. Next then advances by one more, so the segment
				// started at the current character.
				_index += pattern.Length + offset - 1;
				return true;
			}

			/// <summary>
			/// Adds segment including current position to list.
			/// </summary>
			/// <param name="segmentType">the type of segment to add</param>
			public void AddIncludingCurrent(HtmlSegmentType segmentType) {
				Add(segmentType, 1);
			}

			private void Add(HtmlSegmentType segmentType, int offset) {
				int end = _index + offset;
				// Zero-length segments are skipped, so repeated calls at the same point add
				// nothing.
				int len = end - _start;
				if (len > 0) {
					List.Add(new HtmlSegment(_text.Substring(_start, len), segmentType));
				}
				_start = end;
			}

			/// <summary>
			/// Adds segment excluding current position to list
			/// </summary>
			/// <param name="segmentType">the type of segment to add</param>
			public void AddExcludingCurrent(HtmlSegmentType segmentType) {
				Add(segmentType, 0);
			}

			public override string ToString() {
				return "ParserHelper Length: " + _text.Length + " _start:" + _start + " UnparsedText: " + UnparsedText;
			}
		}

		/// <summary>
		/// Character scanner that tracks quoted attribute values. Script, comment and CDATA bodies
		/// become Ignored segments, each including its closing marker.
		/// </summary>
		public void ScanHtml(ArrayList l, string html) {
			bool inTag = false;
			bool inQuote = false;
			bool inQQuote = false;
			bool inComment = false;
			bool inScript = false;
			bool inCData = false;
			bool justReleasedQuote = false;

			var parser = new ParserHelper(html, l);

			while (parser.Next()) {
				// special parsing first, because of html comment issues (--> etc)
				if (inScript) {
					if (parser.MatchAndAdd("</script>", 0, HtmlSegmentType.Ignored)) {
						inScript = false;
					}
					continue;
				}

				if (inComment) {
					if (parser.MatchAndAdd("-->", 0, HtmlSegmentType.Ignored)) {
						inComment = false;
					}
					continue;
				}

				if (inCData) {
					if (parser.MatchAndAdd("]]>", 0, HtmlSegmentType.Ignored)) {
						inCData = false;
					}
					continue;
				}

				char current = parser.Current;
				if (inTag) {
					// After a closing quote, one following whitespace character or '=' is skipped.
					// This stops a quote right after another quote from being read as a new
					// opening.
					if (justReleasedQuote) {
						if (char.IsWhiteSpace(current) || (current == '=')) {
							justReleasedQuote = false;
							continue;
						}
					}

					if (inQQuote) {
						if (current == '\"') {
							inQQuote = false;
							justReleasedQuote = true;
						}
					} else
						if (inQuote) {
							if (current == '\'') {
								inQuote = false;
								justReleasedQuote = true;
							}
						} else {
							if ((current == '\'') && !justReleasedQuote) {
								inQuote = true;
							} else if ((current == '\"') && !justReleasedQuote) {
								inQQuote = true;
							} else if (current == '>') {
								parser.AddIncludingCurrent(HtmlSegmentType.Tag);
								justReleasedQuote = false;
								inTag = false;
							}
						}
				} else {
					//not in tag
					if (current == '<') {
						//look for special start tags CData, script, or html comment
						if (parser.MatchAndAddPrior("![CDATA[", 1, HtmlSegmentType.Content)) {
							inCData = true;
						} else if (parser.MatchAndAddPrior(@"script\b", 1, HtmlSegmentType.Content)) {
							inScript = true;
						} else {
							if (parser.MatchAndAddPrior("!--", 1, HtmlSegmentType.Content)) {
								inComment = true;
							} else {
								parser.AddExcludingCurrent(HtmlSegmentType.Content);
								inTag = true;
							}
						}
					}
				}
			}

			// Unterminated constructs throw. The caller logs the error and rethrows.
			if (inTag || inQQuote || inQuote || inComment || inScript || inCData) {
				throw new Exception("Mismatch html inTag:" + inTag + " inQQ:" + inQQuote + " inQ:" + inQuote + " inComment: " + inComment + " inCData: " + inCData + " inScript: " + inScript + "\n" + parser);
			}

			parser.AddExcludingCurrent(HtmlSegmentType.Content);
		}

		/// <summary>
		/// Alternative split using tokenizer groups. Quoted attributes nested in a tag keep a
		/// '&gt;' inside quotes from ending the tag.
		/// </summary>
		public void TokenizeHtml(ArrayList segments, string html) {
			try {
				TagTokenizer.Source = html;
				int lastPos = 0;

				foreach (TokenizerGroupToken token in TagTokenizer.Groups) {
					HtmlSegmentType type = HtmlSegmentType.Content;
					if (token.GroupingToken == _tagGroupToken) {
						type = HtmlSegmentType.Tag;
					}
					if (type != HtmlSegmentType.Content) {
						if (token.Index > lastPos) {
							segments.Add(new HtmlSegment(html.Substring(lastPos, token.Index - lastPos), HtmlSegmentType.Content));
						}
						segments.Add(new HtmlSegment(token.Value, type));
						lastPos = token.EndIndex;
					}
				}
				if (lastPos < html.Length) {
					segments.Add(new HtmlSegment(html.Substring(lastPos), HtmlSegmentType.Content));
				}
			} catch (System.Exception ex) {
				EmailEncoderModule.Log.Error("Error tokenizing html;" + html, ex);
				throw;
			}
		}

		public HtmlSegment[] SplitHtml(string html) {
			try {
				var segments = new ArrayList();
				ScanHtml(segments, html);
				return segments.ToArray(typeof (HtmlSegment)) as HtmlSegment[];
			} catch (System.Exception ex) {
				EmailEncoderModule.Log.Error("Error split html;" + html, ex);
				throw;
			}
		}
	}

	public struct HtmlSegment {
		public string Text;
		public HtmlSegmentType Type;

		public HtmlSegment(string text, HtmlSegmentType type) {
			Text = text;
			Type = type;
		}
	}
}
