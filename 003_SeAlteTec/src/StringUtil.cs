using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Text;
using Se.AlteTec.Data;
using System.Security.Cryptography;


namespace Se.AlteTec {
	/// <summary>
	/// string utility functionality
	/// </summary>
	public class StringUtil {
        /// <summary>
        /// Created lazily and shared by all callers without locking, so concurrent first calls may
        /// each create a Random.
        /// </summary>
        private static Random rand = null;
		#region Constructor / Destructor

		/// <summary>
		/// constructor
		/// </summary>
		private StringUtil () {
		}
		#endregion

		#region Helper functions

		/// <summary>
		/// Generate a random combination of digits and letters
		/// </summary>
		/// <param name="length">the longer you want it to be the better it works, and the longer time it takes</param>
		[Obsolete("Use GetRandomLetterAndDigit() instead")]
		public static string generateRandomLetterAndDigitString(int length) {
			return GenerateRandomLetterAndDigitString(length);
		}

		/// <summary>
		/// Generate a random combination of digits and letters
		/// </summary>
		/// <param name="length">the longer you want it to be the better it works, and the longer time it takes</param>
        [CLSCompliant(false)]
        public static string GenerateRandomLetterAndDigitString(int length) {
			string ret = "";
			while(ret.Length < length) ret = GetRandomLetterAndDigit() + ret;
			return ret;
		}

		/// <summary>
		/// returns a random letter or digit
		/// </summary>
		/// <returns></returns>
        [CLSCompliant(false)]
        [Obsolete("Use GetRandomLetterAndDigit() instead")]
        public static char getRandomLetterAndDigit() {
            return GetRandomLetterAndDigit();
        }

        /// <summary>
        /// returns a random letter or digit
        /// </summary>
        /// <returns></returns>
        public static char GetRandomLetterAndDigit() {
            if (rand == null) rand = new Random();

            char c;
            do {
                // Next's upper bound is exclusive, so the range is 49 through 121; digit 0 and the
                // letter z are never produced, and punctuation in the range is rejected and drawn
                // again.
                c = (char)rand.Next(49, 122);
            } while (!char.IsLetterOrDigit(c));

            return c;
        }

		/// <summary>
		/// convert to unicode bytearray
		/// </summary>
		public static byte[] GetByteArray(string str) {
			// UTF-16 little-endian, two bytes per char, so "ab" gives four bytes.
			UnicodeEncoding enc = new UnicodeEncoding();
			return enc.GetBytes(str);
		}


		/// <summary>
		/// is string an integer
		/// </summary>
		public static bool IsInteger(string str){
			try {
				// Uses the current culture and throws on null, so null counts as not an integer.
				int.Parse(str);
			}
			catch (Exception) {
				// Int Convertion error!
				return false;
			}
			return true;
		}

        /// <summary>
        /// Returns the number of places that the search string appear in the source. 
        /// Returns 0 if no match of any of the strings are found
        /// </summary>
        /// <param name="source"></param>
        /// <param name="search"></param>
        public static int Count(string source, string search) {
            if (source == null || search == null || source.Length < 1 || search.Length < 1) {
                return 0;
            }

            int count = 0;
            // Starting at minus the search length makes the first IndexOf start at 0.
            int index = -search.Length;
            // Each search resumes after the previous match, so overlaps are not counted: "aaaa"
            // holds "aa" twice.
            while ((index + search.Length < source.Length) && ((index = source.IndexOf(search, index + search.Length)) != -1)) {
                count++;
            }
            
            return count;
        }

        /// <summary>
        /// finds text in source between specified start and endpoints
        /// if startdelimiter is not found, source will be unchanged and empty string returned
        /// if enddelimiter is not found, all text after startdelimiter will be in foundText, source will not return start delimiter
        /// </summary>
        /// <param name="source">the source string</param>
        /// <param name="startDelimiter">the search start delimiter</param>
        /// <param name="endDelimiter">the search end delimiter</param>
        /// <param name="startAfterNewLine">if true starts searching foundText for start delimiter after a newline</param>
        /// <param name="foundText">the text found between startdelimiter and enddelimiter, <see cref="StringUtil.FindText"/> if startDelimiter not found</param>
        /// <returns>the remainder of source including startdelimiter and without enddelimiter</returns>
        /// <remarks>an example would be the input: 
        /// aaa{print}bbb or aaa{printbbb
        /// FindText(input, "{", "}", false, out found) would return  aaa{printbbb and found would contain bbb
        /// FindText(input, "{", "}", true, out found) would return  aaa{printbbb and found would contain print}
        /// </remarks>
        public static string FindText(string source, string startDelimiter, string endDelimiter, bool startAfterNewLine, out string foundText) {

            foundText = "";
            // Throws if source or startDelimiter is null.
            int index = source.IndexOf(startDelimiter);
            if (index > -1) {
                int start = index + startDelimiter.Length;

                if (startAfterNewLine) {
                    // If no newline follows, IndexOf returns -1 and start becomes 0, so the end
                    // search starts at the beginning of source.
                    start = source.IndexOf(Environment.NewLine, start) + 1;
                }

                int end = source.IndexOf(endDelimiter, start);

                // An end delimiter right at start, meaning empty text, is treated the same as a
                // missing one and leaves source unchanged.
                if (end > start) {
                    string result = "";
                    if (index > 0) {
                        result = source.Substring(0, index);
                    }

                    foundText = source.Substring(start, end - start);

                    start = end + endDelimiter.Length;
                    if (start < source.Length) {
                        if (startAfterNewLine) {
                            // Skips to just past the first newline character after the end
                            // delimiter; with a two-char NewLine the second char stays in the
                            // result.
                            int newLine = source.IndexOf(Environment.NewLine, start) + 1;
                            if (newLine > start) {
                                start = newLine;
                            }
                        }
                        if (start < source.Length) {
                            result += source.Substring(start);
                        }
                    }
                    source = result;
                }
            }
            return source;
        }



        /// <summary>
		/// splits source into string array using delimiter. delimiter will be removed from result
		/// </summary>
		/// <param name="source"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static string[] Split(string source, string delimiter) {
			return Split(source, new string[] { delimiter });
		}

		/// <summary>
		/// split source into string array csplit index, in reverse index order, using any of the delimiters provided
		/// any strings found in delimiters will be removed from result
		/// </summary>
		/// <param name="source">string to split</param>
		/// <param name="delimiters">string array containing the possible split points</param>
		/// <returns></returns>
		public static string[] Split(string source, string[] delimiters) {
			return Split(source, delimiters, false, RegexOptions.None);
		}

		/// <summary>
		/// split source into string array csplit index, in reverse index order, using any of the delimiters provided
		/// </summary>
		/// <param name="source">string to split</param>
		/// <param name="delimiters">string array containing the possible split points</param>
		/// <param name="keepSplitters">true to keep the matching delimiters</param>
		/// <param name="options">regexp engine options</param>
		public static string[] Split(string source, string[] delimiters, bool keepSplitters, RegexOptions options) {
			string total = "";
			foreach (string s in delimiters) {
				if (total.Length > 0) total += "|";

				// Only backslashes and parentheses are escaped; other regex metacharacters in a
				// delimiter still act as regex syntax.
				string e = Regex.Replace(s, @"\\", @"\\"); // escape regex backslashes
				e = Regex.Replace(e, @"([\(\)])", "\\$1"); // escape parentheses with backslash
				total = total + "(?:" + e + ")";
			}

			if (keepSplitters == true) {
				// A capturing group makes Regex.Split put the matched delimiters into the result
				// array.
				total = "(" + total + ")";
			}

			return Regex.Split(source, total, options);
		}

		/// <summary>
		/// find the first matching occurance of startBrace
		/// </summary>
		/// <param name="input">input string containing matching braces</param>
		/// <param name="startBrace">start brace character</param>
		/// <param name="endBrace">end brace character</param>
		public static int FindMatchingBrace(string input, char startBrace, char endBrace) {
			string foundMatchingEndToken;
			// Passes no nest tokens, so the non-nested branch is used, which throws when no match
			// exists.
			return FindMatchingToken(input, startBrace.ToString(), endBrace.ToString(), null, null, out foundMatchingEndToken, false);
		}

		/// <summary>
		/// find matching endToken
		/// supports nested tokens
		/// </summary>
		/// <param name="input">input string containing matching tokens</param>
		/// <param name="startToken">start token</param>
		/// <param name="endToken">end token</param>
		/// <param name="nestTokens">dictionary entries containing nestable (startTokens, endTokens) pairs</param>
		/// <param name="optionalEndTokens">an optional array of strings that qualifies for an end of startToken position</param>
		/// <param name="matchedEndToken">out param, the actual endtoken that was matched</param>
		/// <param name="useRegExp">use regular expression matching for tokens and return matched strings in matchedEndToken</param>
		public static int FindMatchingToken(string input, string startToken, string endToken, 
			DictionaryEntry[] nestTokens, string[] optionalEndTokens, out string matchedEndToken, bool useRegExp) {

			int endFoundIdx = -1;
			int startFoundIdx = -1;
			int nestLevel = 0;
			int endCount = 0;
			matchedEndToken="";
			if (nestTokens!=null && nestTokens.Length>0) {
				int startFrom = 0;
				int firstFoundIdx = -1;
				while (true) {
					string foundEndToken;
					string foundStartToken;
					endFoundIdx = IndexOf(input, endToken, startFrom, out foundEndToken, useRegExp);
					startFoundIdx = IndexOf(input, startToken, startFrom, out foundStartToken, useRegExp);
                           
					// Picks whichever of start or end token comes first; -1 only when neither is
					// found.
					firstFoundIdx = (endFoundIdx<0 || (startFoundIdx >= 0 && startFoundIdx < endFoundIdx)) ? startFoundIdx : endFoundIdx;
					matchedEndToken =(firstFoundIdx==startFoundIdx) ? foundStartToken : foundEndToken;
					// find smallest of the tokens
					for (int i=0; optionalEndTokens!=null && i<optionalEndTokens.Length; i++) {
						string foundOptionalEndToken;
						int optionalEndFoundIdx = IndexOf(input, optionalEndTokens[i], startFrom, out foundOptionalEndToken, useRegExp);
						// An optional end token wins when it appears before the current candidate
						// or when nothing else was found.
						if (firstFoundIdx <0 || (optionalEndFoundIdx >-1 && optionalEndFoundIdx < firstFoundIdx) ) {
							firstFoundIdx = optionalEndFoundIdx;
							matchedEndToken = foundOptionalEndToken;
						}
					}
					if (firstFoundIdx == -1) {
						matchedEndToken="";
						// With nest tokens, finding no token at all returns input.Length instead
						// of throwing.
						return input.Length;
					}

					int nestIdx = -1;
					int nestFoundIdx=-1;
					string nestMatchingToken="";
					// find closest matching nestToken
					for (int i=0; i < nestTokens.Length; i++) {
						string foundMatchingEndToken="";
						// Only the text before the candidate is searched, so a nest opener counts
						// only if it comes before it.
						int s = IndexOf(input, nestTokens[i].Key.ToString(), startFrom, firstFoundIdx-startFrom, out foundMatchingEndToken, useRegExp);
						if (s != -1) {
							if (nestFoundIdx==-1 || nestFoundIdx > s) {
								nestFoundIdx = s;
								nestIdx=i;
								nestMatchingToken = foundMatchingEndToken;
							}
						}
					}

					// if a nested token was found first, skip past its matching end and search again
					// otherwise, break out of the loop
					if (nestIdx > -1) {
						string nestStart=nestTokens[nestIdx].Key.ToString();
						string nestEnd=nestTokens[nestIdx].Value.ToString();
						string input2 = input.Substring(nestFoundIdx+nestMatchingToken.Length);
						string sct="";
						startFrom=FindMatchingToken(input2, nestStart, nestEnd, null, null, out sct, useRegExp);
						// Converts the index inside input2 back to an index in input, past the
						// nested pair's end token.
						startFrom += sct.Length+nestFoundIdx+nestMatchingToken.Length;
					} else {
						break;
					}
				}
                return firstFoundIdx;
			} else {
				int startWhere = 0;
				int nestStartFrom = 0;
				while (true) {
					string foundMatchingEndToken;
					endFoundIdx = IndexOf(input, endToken, startWhere, out foundMatchingEndToken, useRegExp);
					if (endFoundIdx==-1)
						throw new ArgumentException("input string has no matching Token, nestlevel " + (nestLevel+1), input);

					startWhere=endFoundIdx+foundMatchingEndToken.Length;
					matchedEndToken=foundMatchingEndToken;
                    
					endCount++;
					// Each start token found before the current end raises the nest level; the
					// loop stops when the number of end tokens passes it by one.
					if (endCount >= nestLevel) {
						while (true) {
							// The count limits the search to text before the end token just found;
							// nestStartFrom moves forward so no start token is counted twice.
							int nestFound = IndexOf(input, startToken, nestStartFrom, endFoundIdx-nestStartFrom, out foundMatchingEndToken, useRegExp);
							if (nestFound==-1) {
								break;
							}
							startFoundIdx=nestFound;
							nestStartFrom=startFoundIdx+foundMatchingEndToken.Length;
							nestLevel++;
						}
						//last token cannot have a match thats found within a pair
						if (endCount==nestLevel+1)
							break;
					}
				}
				return endFoundIdx;
			}

		}
		private static int IndexOf(string sourceString, string pattern, out string matchValue, bool useRegex) {
			return IndexOf(sourceString, pattern, 0, out matchValue, useRegex);
		}
 
		private static int IndexOf(string sourceString, string pattern, int startIndex, out string matchValue, bool useRegex) {
			return IndexOf(sourceString, pattern, startIndex, -1, out matchValue, useRegex);
		}

		private static int IndexOf(string sourceString, string pattern, int startIndex, int count, out string matchValue, bool useRegex) {
			if (useRegex) 
				return IndexOfRegexp(sourceString, pattern, startIndex, count, out matchValue);
			
			matchValue=pattern;
			// A negative count means search to the end of the string.
			if (count < 0) return sourceString.IndexOf(pattern,startIndex);
			return sourceString.IndexOf(pattern, startIndex, count);			
		}
		
		/// <summary>
		/// same as indexOf but with regexp compile
		/// </summary>
		/// <param name="sourceString">string to search, pass entire string and use startindex and count</param>
		/// <param name="pattern">the regular expression to match with</param>
		/// <param name="startIndex">index to startsearch from search from</param>
		/// <param name="count">number of characters to search from start index</param>
		/// <param name="matchValue">out parameter, matching substring from regex engine</param>
		public static int IndexOfRegexp(string sourceString, string pattern, int startIndex, int count, out string matchValue) {
			matchValue="";
			// Matching runs on a substring, so anchors such as ^ apply at startIndex and the index
			// is shifted back afterwards.
			string source = sourceString.Substring(startIndex);
			if (count >=0) {
				source = source.Substring(0, count);
			}
			// Matching always ignores case and lets . match newlines.
			Match m = Regex.Match(source, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (m.Success) {
				matchValue = m.Value;
				return m.Index + startIndex;
			}
			return -1;
		}

		/// <summary>
		/// creates an hexadecimal string representation of the cropped MD5 hash value for the input string
		/// </summary>
		/// <param name="text">string to hash</param>
		/// <param name="maxCharacters">maximum number of characters to return from the hash, minimum 32 and not larger
		/// than maximum supported hash length of the algorithm. If maxCharacters is larger than hash lenghth, hashlength
		/// will be used</param>
		/// <returns>cropped hexadecimal string based on md5 hash algorithm, cropped from end of hexadecimal hash</returns>
		public static string GetMD5Hash(string text, int maxCharacters) {
			// Two hex characters per byte, so the character limit is halved; an odd limit rounds
			// down.
			maxCharacters/=2;
			MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
			// The text is hashed as UTF-16 bytes, so results differ from a hash of UTF-8 text.
			byte[] hashBytes = Encoding.Unicode.GetBytes(text);
			hashBytes = provider.ComputeHash(hashBytes);
            
			StringBuilder sb= new StringBuilder();
			for (int i = 0; i < hashBytes.Length && i < maxCharacters; i++) {
				// "{0:x}" has no padding, so bytes below 16 give one digit and the string can be
				// shorter than twice the byte count.
				sb.AppendFormat("{0:x}",hashBytes[i]);
			}
			return sb.ToString();
		}
		#endregion

		#region Data-binded Strings

		/// <summary>
		/// bind a HashtableString to any string containing escapecodes, see <see cref="Se.AlteTec.Data.BindEvaluator"/>
		/// </summary>
		/// <param name="text">a string containing escape codes. see <see cref="Se.AlteTec.Data.BindEvaluator"/></param>
		/// <param name="data">a HashtableString containing the properties to bind</param>
		/// <returns>a new string containing text escape codes with/without evaluations in replacemnets</returns>
		/// <seealso cref="Se.AlteTec.Data.BindEvaluator"/>
		/// <remarks>
		/// this function is a helper for BindEvaluator.Eval(input,data). Which is a RegExp MatchEval instance for Regex.Replace.
		/// </remarks>
		public static string BindDataString(string text, HashtableString data) {
			return BindDataString(text, (object)data);
		}

		/// <summary>
		/// bind an object to any string containing escapecodes, see <see cref="Se.AlteTec.Data.BindEvaluator"/>
		/// </summary>
		/// <param name="text">a string containing escape codes. see <see cref="Se.AlteTec.Data.BindEvaluator"/></param>
		/// <param name="data">an object containing the properties to bind</param>
		/// <returns>a new string containing text escape codes with/without evaluations in replacemnets</returns>
		/// <seealso cref="Se.AlteTec.Data.BindEvaluator"/>
		/// <remarks>
		/// this function is a helper for BindEvaluator.Eval(input,data). Which is a RegExp MatchEval instance for Regex.Replace.
		/// </remarks>
		public static string BindDataString(string text, object data) {
			return Se.AlteTec.Data.BindEvaluator.Eval(text, data);
		}

		#endregion

		#region Convert functions

		/// <summary>
		/// converts object to long int. On error, defaultValue is returned.
		/// </summary>
		public static long ToLong(object obj) {
			return ToLong(obj, 0);
		}

		/// <summary>
		/// converts object to long int. On error, defaultValue is returned.
		/// </summary>
		public static long ToLong(object obj, long defaultValue) {
			// Goes through ToString, so a boxed number or numeric text parses and anything else
			// falls back to the default.
			if (obj != null) return ToLong(obj.ToString(), defaultValue);
			return defaultValue;
		}

		/// <summary>
		/// converts string to long int. On error, defaultValue is returned.
		/// </summary>
		public static long ToLong(string str) {
			return ToLong(str, 0L);
		}

		/// <summary>
		/// converts string to long int. On error, defaultValue is returned.
		/// </summary>
		public static long ToLong(string str, long defaultValue) {
			if (str == null) return defaultValue;
				
			try {
				// Uses the current culture; overflow and bad format both return the default.
				return long.Parse(str);
			}
			catch {
				return defaultValue;
			}
		}

		// Int32

		/// <summary>
		/// converts object to integer. On error, defaultValue is returned.
		/// </summary>
		public static int ToInt32(object obj) {
			return ToInt32(obj, 0);
		}

		/// <summary>
		/// converts object to integer. On error, defaultValue is returned.
		/// </summary>
		public static int ToInt32(object obj, int defaultValue) {
			if (obj == null) return defaultValue;
			return ToInt32(obj.ToString(), defaultValue);
		}

		/// <summary>
		/// converts string to integer. On error, defaultValue is returned.
		/// </summary>
		public static int ToInt32(string str, int defaultValue) {
			try {
				// No null check is needed because int.Parse throws on null and the catch returns
				// the default.
				return int.Parse(str);
			} 
			catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// converts string to integer. On error, defaultValue is returned.
		/// </summary>
		public static int ToInt32(string str) {
			return ToInt32(str, 0);
		}
		/// <summary>
		/// converts string to integer. On error, defaultValue is returned.
		/// </summary>
		public static int ToInt(string str, int defaultValue) {
			return ToInt32(str, defaultValue);
		}
		/// <summary>
		/// converts string to integer. On error, 0 is returned.
		/// </summary>
		public static int ToInt(string str) {
			return ToInt32(str, 0);
		}

		// Int16

		/// <summary>
		/// converts string to short integer. On error, defaultValue is returned.
		/// </summary>
		public static short ToInt16(string str, short defaultValue) {
			try {
				return short.Parse(str);
			} 
			catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// converts string to short integer. On error, defaultValue is returned.
		/// </summary>
		public static short ToShort(string str, short defaultValue) {
			return ToInt16(str, defaultValue);
		}

		// boolean

		/// <summary>
		/// converts string to bool. On error, defaultValue is returned.
		/// </summary>
		public static bool ToBool(string str, bool defaultValue) {
			try {
				// Accepts only "True" or "False" in any case, with surrounding whitespace allowed.
				return bool.Parse(str);
			} 
			catch {
				return defaultValue;
			}
		}
		
		// float

		/// <summary>
		/// converts string to float. On error, defaultValue is returned.
		/// </summary>
		public static float ToFloat(string str, float defaultValue) {
			try {
				// Current culture: "1.5" can fail or parse differently where a comma is the
				// decimal separator.
				return float.Parse(str);
			} 
			catch {
				return defaultValue;
			}
		}

        #endregion

        #region Capitalization

        /// <summary>
        /// determines the CharacterCaseMode of a character
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static CharacterCaseModes GetCharacterMode(char c) {
            if (Char.IsUpper(c)) return CharacterCaseModes.Upper;
            if (Char.IsLower(c)) return CharacterCaseModes.Lower;
            return CharacterCaseModes.None;
        }

        /// <summary>
        /// determines the CharacterCaseModes of a string
        /// </summary>
        /// <param name="s"></param>
        /// <returns>Mixed if more than one CharacterCaseMode is found</returns>
        public static CharacterCaseModes GetCharacterMode(string s) {
            CharacterCaseModes result = CharacterCaseModes.None;
            foreach (char c in s) {
                CharacterCaseModes characterMode = GetCharacterMode(c);
                // first character, set the result
                if (result == CharacterCaseModes.None) result = characterMode;
                // An empty string returns None.
                if (result != characterMode) return CharacterCaseModes.Mixed;
            }
            return result;
        }

        /// <summary>
        /// Reorders a word in "Pascal" or "Hyphened" order
        /// ie. "pascalString" or "Pascal_string" would be returned as "PascalString" 
        /// </summary>
        public static string Capitalize(string word) {
            if (word == null || word.Length == 0) return word;

            CharacterCaseModes mode = GetCharacterMode(word);
            if (mode != CharacterCaseModes.Mixed) {
                // Words in one case are lowered before the first letter is raised, so "HELLO"
                // becomes "Hello", while mixed words keep their inner case.
                word = word.ToLower();
            }
            return word.ToUpper()[0] + word.Substring(1);
        }

        /// <summary>
        /// Converts a string in Hyphened_Hyphened order to a PascalCasing
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string HyphenToPascal(string s) {
            if (s.IndexOf("_") > -1) {
                // Empty parts from "a__b" go through Capitalize unchanged and add nothing.
                string[] hyphenedWords = s.Split('_');
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < hyphenedWords.Length; i++) {
                    sb.Append(Capitalize(hyphenedWords[i]));
                }
                s = sb.ToString();
            } else {
                s = Capitalize(s);
            }
            return s;
        }

        /// <summary>
        /// Convert the pascal string to an all-lower string seperated by the provided hypen.
        /// </summary>
        /// <param name="s">The pascal string to process.</param>
        /// <returns></returns>
        public static string PascalToCamel(string s) {
            // Throws on an empty string, and on null.
            return s.ToLower()[0] + s.Substring(1);
        }

        /// <summary>
        /// Convert the pascal string to an all-lower string seperated by the provided hypen.
        /// </summary>
        /// <param name="s">The pascal string to process.</param>
        /// <returns></returns>
        public static string PascalToHyphen(string s) {
            return PascalToHyphen(s, "_");
        }

        /// <summary>
        /// Convert the pascal string to an all-lower string seperated by the provided hypen.
        /// </summary>
        /// <param name="s">The pascal string to process.</param>
        /// <param name="hyphen">The hyphen to use when processing the string.</param>
        /// <returns></returns>
        public static string PascalToHyphen(string s, string hyphen) {
            // The lookbehind skips the first character, so "PascalString" gives "pascal_string";
            // only ASCII capitals are split, and "ABC" gives "a_b_c".
            s = System.Text.RegularExpressions.Regex.Replace(s, @"(?<=.)([A-Z])", hyphen + "$1");
            return s.ToLower();
        }

        #endregion

        #region Repeat

        /// <summary>
        /// Repeats a string any number of times.
        /// </summary>
        /// <param name="s">The string to repreat.</param>
        /// <param name="times">The number of times to repeat it.  Use 0 for empty string.</param>
        /// <returns></returns>
        public static string Repeat(string str, int times) {
            if (str == null) throw new ArgumentNullException("str");
            // Zero is allowed and gives an empty string; only negative values throw.
            if (times < 0) throw new ArgumentException("Cant enter a value for times that is less than 1", "times");

            StringBuilder sb = new StringBuilder("");

            for (int i = 0; i < times; i++)
                sb.Append(str);

            return sb.ToString();
        }
        #endregion

	}

    #region CharacterCaseModes Enum

    /// <summary>
    /// An enum to contain a charcater case modes.
    /// </summary>
    public enum CharacterCaseModes {
        /// <summary>
        /// Also used for characters with no case, such as digits and punctuation.
        /// </summary>
        None,
        Upper,
        Lower,
        Mixed
    }
    #endregion

    /// <summary>
    /// delegate that converts a string value into another string value
    /// </summary>
    public delegate string CoderDelegate(string value);

}
