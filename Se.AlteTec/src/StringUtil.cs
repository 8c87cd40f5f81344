using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Se.AlteTec.Data;

namespace Se.AlteTec {
	/// <summary>
	/// Mixed is only produced for strings whose cased letters disagree; None also covers characters
	/// with no case.
	/// </summary>
	public enum CharacterCaseModes {None, Upper, Lower, Mixed};
	
	/// <summary>
	/// String parsing, conversion and formatting helpers.
	/// </summary>
	public class StringUtil 
	{
		/// <summary>
		/// Created lazily on first use and shared by every caller; the lazy check is not guarded by
		/// a lock.
		/// </summary>
		static RandomNumberGenerator rand = null;
		/// <summary>
		/// Private so the class is only used through its static members.
		/// </summary>
		private StringUtil()
		{
			
		}

		[System.Obsolete("Use GetRandomLetterAndDigit() instead")]
		public static string generateRandomLetterAndDigitString(int length)
		{
			return GenerateRandomLetterAndDigitString(length);
		}

		/// <summary>
		/// Builds the result one character at a time; a length of zero or less returns an empty
		/// string.
		/// </summary>
		[CLSCompliant(false)]
		public static string GenerateRandomLetterAndDigitString(int length)
		{
			string ret = "";
			while (ret.Length < length)
			{
				// Each character comes from the cryptographic generator below, so the result is
				// not reproducible from a seed.
				ret = GetRandomLetterAndDigit() + ret;
			}
			return ret;
		}

		[System.Obsolete("Use GetRandomLetterAndDigit() instead")]
		[CLSCompliant(false)]
		public static char getRandomLetterAndDigit()
		{
			return GetRandomLetterAndDigit();
		}

		/// <summary>
		/// Returns one ASCII letter or digit drawn by rejection sampling from single random bytes.
		/// </summary>
		public static char GetRandomLetterAndDigit()
		{
			int key;
			if (rand == null)
			{
				rand = new RNGCryptoServiceProvider();
			}
			byte[] buffer = new byte[1];
			do
			{
				rand.GetBytes(buffer);
				key = buffer[0];
			} while (key < 48 || key > 122 || !Char.IsLetterOrDigit((char)key));
			return (char)key;
		}

		/// <summary>
		/// Encodes as UTF-16 little-endian, two bytes per char; null or empty input gives null
		/// rather than an empty array.
		/// </summary>
		public static byte [] GetByteArray(string str)
		{
			if (StringUtil.IsNullOrEmpty(str))
			{
				return null;
			}
			UnicodeEncoding encoder = new UnicodeEncoding ();
			return encoder.GetBytes(str);
		}

		public static bool IsInteger(string str)
		{
			if (StringUtil.IsNullOrEmpty(str))
			{
				return false;
			}
			try 
			{
				// Any parse failure, including overflow beyond Int32, counts as not an integer.
				int.Parse(str);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Counts the number if occurences of search in source;
		/// </summary>
		/// <param name="source">source string</param>
		/// <param name="search">replacing expression</param>
		/// <returns>number of occurences</returns>
		public static int Count(string source, string search)
		{
			// An empty search string would match everywhere, so it is treated as zero occurrences.
			if (source == null || search == null || source.Length < 1 || search.Length < 1)
			{
				return 0;
			}
			int count = 0;
			// Starting one search length before zero lets the first IndexOf begin at 0; matches
			// never overlap, so "aa" in "aaaa" counts 2.
			int index = -search.Length;
			// index at least -search.Length => index+search.Length >= 0
			while ((index + search.Length < source.Length) && ((index = source.IndexOf(search, index+search.Length)) != -1)) 
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Find the first string between the first startDelimiter and first endDelimiter and returns the found text and
		/// the remained string
		/// </summary>
		/// <param name="source">text to find string in</param>
		/// <param name="startDelimiter">text preceding searching text</param>
		/// <param name="endDelimiter">text after searching text</param>
		/// <param name="startAfterNewLine">text after searching text</param>
		/// <param name="foundText">resulting <code>out</code>-parameter with found text</param>
		/// <returns>The rest of the original string. If startDelimiter or endDelimiter was not contained in source, the entire of source is returned</returns>
		public static string FindText(string source, string startDelimiter, string endDelimiter, bool startAfterNewLine, out string foundText)
		{
			foundText = "";
			// Only the first start delimiter is used; when it or a following end delimiter is
			// missing, source comes back unchanged and foundText stays empty.
			int startDelimiterIndex = source.IndexOf(startDelimiter);
			if (startDelimiterIndex > -1)
			{
				int startIndex = startDelimiterIndex + startDelimiter.Length;
				// begin after delimiters or line break..
				if (startAfterNewLine)
				{
					// When no newline follows, the text begins right after the delimiter.
					int newLineIndex = source.IndexOf(Environment.NewLine, startIndex);
					if (newLineIndex > -1)
					{
						startIndex = newLineIndex + Environment.NewLine.Length;
					}
				}
				int endIndex = source.IndexOf(endDelimiter, startIndex);
				// An end delimiter directly after the start position yields no match, so an empty
				// enclosed text is treated like not found.
				if (endIndex > startIndex)
				{
					// bevara första delen alltid
					string modifiedSource = "";
					// Text before the start delimiter is always kept in the returned remainder.
					if (startDelimiterIndex > 0)
					{
						modifiedSource = source.Substring(0, startDelimiterIndex);
					}
					// begin after delimiters or new line..
					foundText = source.Substring(startIndex, endIndex - startIndex);
					startIndex = endIndex + endDelimiter.Length;
					if (startIndex < source.Length)
					{
						// skip to first new ine after delimiter
						if (startAfterNewLine)
						{
							int nextLineIndex = source.IndexOf(Environment.NewLine, startIndex) + Environment.NewLine.Length;
							// Only skips forward when a newline actually follows; otherwise the
							// remainder starts right after the end delimiter.
							if (nextLineIndex > startIndex)
							{
								startIndex = nextLineIndex;
							}
						}
						if (startIndex < source.Length)
						{
							modifiedSource += source.Substring(startIndex);
						}
					}
					source = modifiedSource;
				}
			}
			// else leave source as is
			return source;
		}

		/// <summary>
		/// Split a string into array by using a delimiter.
		/// </summary>
		/// <param name="source">expression to split</param>
		/// <param name="delimiter">string that delimits the expression</param>
		/// <returns>An array of the separate tokens.</returns>
		public static String[] Split(String source, String delimiter) 
		{
			return Split(source, new string[1] {delimiter});
		}

		/// <summary>
		/// Split a string into array by using several delimiters.
		/// </summary>
		/// <param name="source">string to split into tokens by which were delimited with delimiters</param>
		/// <param name="delimiters">strings that delkimits the tokens in source</param>
		public static String[] Split(String source, String[] delimiters) {
			return Split(source, delimiters, false, RegexOptions.None);
		}

		/// <summary>
		/// Split a string into array by using several delimiters.
		/// </summary>
		/// <param name="source">string to split into tokens by delimiters</param>
		/// <param name="delimiters">An array of <code>string</code>s of the delimiters to use</param>
		/// <param name="keepSplitters">if <code>true</code>, a separator is made for each delimiter</param>
		/// <param name="options">some <code>Regex</code> options to affect the splitting process</param>
		/// <returns>a <code>string[]</code> of separated parts</returns>
		public static String[] Split(String source, String[] delimiters, bool keepSplitters, RegexOptions options) 
		{
			String pattern = "";
			String delim;
			int i;

			// Builds an alternation of non-capturing groups, one per delimiter, e.g. {",", ";"}
			// becomes "(?:,)|(?:;)".
			for (i=0;i<delimiters.Length;i++) 
			{
				if (pattern.Length>0)
					pattern += "|";
				// Every regex metacharacter in a delimiter is escaped, so it matches as plain text.
				delim = Regex.Escape(delimiters[i]);
				pattern = pattern + "(?:" + delim + ")";
			}
			// Wrapping in one capturing group makes Regex.Split put each matched delimiter into
			// the result between the parts.
			if (keepSplitters)
				pattern = "(" + pattern + ")";
			return Regex.Split(source, pattern, options);
		}
		/// <summary>
		/// Expects input to start just after the opening brace; returns the index of the closing
		/// brace that balances it, or throws if none.
		/// </summary>
		public static int FindMatchingBrace(string input, char startBrace, char endBrace)
		{
			string token;
			return FindMatchingToken(input, startBrace.ToString(), endBrace.ToString(), null, null, out token, false);
		}

		/// <summary>
		/// Find a matching token to the <code>endToken</code>. Eg. if searching for a end paranthese ")" in
		/// "(1+1)", this function will return 5. Can be used to eg. extract a code block from
		/// a script, by repeated calls, etc.
		/// </summary>
		/// <param name="input">the string to scan</param>
		/// <param name="startToken">start token to match endToken with, eg. "("</param>
		/// <param name="endToken">end token to search for, eg. ")"</param>
		/// <param name="nestTokens">block marks that must be skipped, eg. an array of strings of "(" and ")" to skip blocks within code</param>
		/// <param name="optionalEndTokens">optional tokens to break search at, 
		/// eg. <code>{"\r", "\n"}</code> to break search at linebreaks</param>
		/// <param name="matchedEndToken">the <code>out</code> paramter which matches the break</param>
		/// <param name="useRegExp">whether the tokens are ordinary strings or regular expressions</param>
		/// <returns></returns>
		public static int FindMatchingToken(string input, string startToken, string endToken, DictionaryEntry[] nestTokens, string[] optionalEndTokens, out string matchedEndToken, bool useRegExp)
		{
			int i = 0;

			// With nest tokens, blocks they open are skipped whole and the first start, end or
			// optional end token outside them is returned.
			if (nestTokens != null && nestTokens.Length > 0) 
			{
				int startIndex = 0;
				int mustFind;
				while (true)
				{
					string foundToken;
					string nestedToken;
					int found = IndexOf(input, endToken, startIndex, out foundToken, useRegExp);
					int nested = IndexOf(input, startToken, startIndex, out nestedToken, useRegExp);
					mustFind = found;
					// always make sure the nested brace isn't before the found brace
					if (found < 0 || (nested >= 0 && nested < found))
					{
						mustFind = nested;
					}
					matchedEndToken = (mustFind == nested ? nestedToken : foundToken);
					// An optional end token earlier than the chosen position replaces it and
					// becomes the matched token.
					for (int x = 0; optionalEndTokens != null && x < optionalEndTokens.Length; x++)
					{
						string optEndToken;
						int optionalFound = IndexOf(input, optionalEndTokens[x], startIndex, out optEndToken, useRegExp);
						if (mustFind < 0 || (optionalFound > -1 && optionalFound < mustFind))
						{
							mustFind = optionalFound;
							matchedEndToken = optEndToken;
						}
					}
					// Nothing found at all returns input.Length with an empty matched token
					// instead of -1.
					if (mustFind == -1)
					{
						matchedEndToken = "";
						return input.Length;
					}
					// find common of all
					int minFromCommonIndex = -1;
					string minMatchValue = "";
					int iMatch = -1;
					for (i = 0; i < nestTokens.Length; i++)
					{
						string commonToken;
						// Only looks between startIndex and the chosen position, so a nest opened
						// after it cannot hide it.
						int fromCommonIndex = IndexOf(input, nestTokens[i].Key.ToString(), startIndex, (mustFind-startIndex), out commonToken, useRegExp);
						if (fromCommonIndex != -1)
						{
							// skip current nest
							if (minFromCommonIndex == -1 || minFromCommonIndex > fromCommonIndex)
							{
								minFromCommonIndex = fromCommonIndex;
								iMatch = i;
								minMatchValue = commonToken;
							}
						}
					}
					if (iMatch <= -1)
					{
						break;
					}
					string nestStart = nestTokens[iMatch].Key.ToString();
					string nestEnd = nestTokens[iMatch].Value.ToString();
					// nested bracket found, skip it!
					string substr = input.Substring(minFromCommonIndex + minMatchValue.Length);
					string nestEndToken;
					// Recurses without nest tokens on the text after the nest opener to find its
					// closer, then resumes the outer scan just past it.
					startIndex = FindMatchingToken(substr, nestStart, nestEnd, null, null, out nestEndToken, useRegExp);
					startIndex += nestEndToken.Length + minFromCommonIndex + minMatchValue.Length;
				}
				return mustFind;
			} 
			else 
			{
				// Without nest tokens, end tokens are counted against start tokens found before
				// each end; the loop stops when ends exceed starts by one.
				int nestLevel = 0;
				int eIndex, brace, iterator, braceIterator, nestCounter;
				iterator = braceIterator = nestCounter = 0;
				string startBraceString, endBraceString;
				while (true)
				{
					eIndex = IndexOf (input, endToken, iterator, out endBraceString, useRegExp);
					if (eIndex == -1)
					{
						// Thrown with the input as the parameter name when the ends run out before
						// balancing.
						throw new ArgumentException("input string has no matching Token, nestlevel " + (nestLevel+1), input);
					}
					iterator = eIndex + endBraceString.Length;
					matchedEndToken = endBraceString;
					nestCounter++;
					if (nestCounter >= nestLevel)
					{
						// Counts every start token between the last counted one and the current
						// end token, e.g. "a(b)c)" gives one nest, so the second ')' at index 5 is
						// returned.
						while ((brace = IndexOf (input, startToken, braceIterator, eIndex - braceIterator, out startBraceString, useRegExp)) != -1)
						{
							braceIterator = brace + startBraceString.Length;
							nestLevel++;
						}
						if (nestCounter == nestLevel+1)
						{
							break;
						}
					}
				}
				return eIndex;
			}
		}

		private static int IndexOf(string sourceString, string pattern, out string matchValue, bool useRegex)
		{
			return IndexOf(sourceString, pattern, 0, out matchValue, useRegex);
		}

		private static int IndexOf(string sourceString, string pattern, int startIndex, out string matchValue, bool useRegex)
		{
			return IndexOf(sourceString, pattern, startIndex, -1, out matchValue, useRegex);
		}

		/// <summary>
		/// A negative count means search to the end of the string; plain search uses
		/// culture-sensitive String.IndexOf.
		/// </summary>
		private static int IndexOf(string sourceString, string pattern, int startIndex, int count, out string matchValue, bool useRegex)
		{
			if (useRegex)
			{
				return IndexOfRegexp(sourceString, pattern, startIndex, count, out matchValue);
			} 
			else 
			{
				matchValue = pattern;
				return (count < 0) ? sourceString.IndexOf(pattern, startIndex) : sourceString.IndexOf(pattern, startIndex, count);
			}
		}

		/// <summary>
		/// Regex matching is always case-insensitive and lets '.' match newlines; the returned
		/// index is relative to the whole source, not the substring.
		/// </summary>
		public static int IndexOfRegexp(string sourceString, string pattern, int startIndex, int count, out string matchValue)
		{
			matchValue = "";
			// startIndex and startIndex+count must lie within sourceString, or Substring throws.
			string subToSearch = sourceString.Substring(startIndex);
			if (count >= 0)
			{
				subToSearch = subToSearch.Substring(0, count);
			}
			Match matchObj = Regex.Match(subToSearch, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (matchObj.Success)
			{
				matchValue = matchObj.Value;
				return matchObj.Index + startIndex;
			} 
			else 
			{
				return -1;
			}
		}

		/// <summary>
		/// Perform an MD5 hash on a string of text.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="maxCharacters"></param>
		/// <returns></returns>
		public static string GetMD5Hash(string text, int maxCharacters)
		{
			// hash
			maxCharacters /= 2;
			MD5 md5 = new MD5CryptoServiceProvider ();
			byte [] data = System.Text.Encoding.Unicode.GetBytes(text);
			data = md5.ComputeHash(data);
			StringBuilder buf = new StringBuilder();
			for (int i = 0; i < data.Length ; i++)
			{
				if (i >= maxCharacters)
				{
					break;
				}
				// Two hex digits a byte, so a byte below 16 keeps its leading zero.
				buf.AppendFormat("{0:x2}", data[i]);
			}
			return buf.ToString();
		}

		public static string BindDataString(string text, HashtableString data)
		{
			return BindDataString (text, (object) data);
		}

		public static string BindDataString(string text, object data)
		{
			return BindEvaluator.Eval (text, data);
		}

		/// <summary>
		/// returns true if the object is a null-string or a string with zero-length.
		/// </summary>
		/// <param name="text">string to be examined</param>
		/// <returns>true if the text has a length of zero, else false</returns>
		public static bool IsNullOrEmpty (string text)
		{
			return (text == null || (text.Length == 0));
		}

		/// <summary>
		/// Convert an object to an Int64 (long).
		/// </summary>
		/// <param name="obj">The object to convert.</param>
		/// <returns>0 if invalid</returns>
		public static long ToLong(object obj)
		{
			return ToLong(obj, 0);
		}


	
		/// <summary>
		/// Convert an object to an Int64 (long).
		/// </summary>
		/// <param name="obj">The input object.</param>
		/// <param name="defaultValue">The return value if *str* is null or invalid.</param>
		/// <returns>The <code>Int64</code>-value of parameter *obj* or *defaultValue* if invalid.</returns>
		public static long ToLong(object obj, long defaultValue)
		{
			if (obj == null)
			{
				return defaultValue;
			}
			return ToLong(obj.ToString(), defaultValue);
		}

		/// <summary>
		/// Convert an object to an Int64 (long).
		/// </summary>
		/// <param name="str">The string to parse.</param>
		/// <returns>0 if invalid</returns>
		public static long ToLong(string str)
		{
			return ToLong(str, 0);
		}

		/// <summary>
		/// Convert an object to an Int64 (long).
		/// </summary>
		/// <param name="str">The input string.</param>
		/// <param name="defaultValue">The return value if *str* is null or invalid.</param>
		/// <returns>The <code>Int64</code>-value of parameter *str* or *defaultValue* if invalid.</returns>
		public static long ToLong(string str, long defaultValue)
		{
			if (str == null)
			{
				return defaultValue;
			}
			try 
			{
				return Int64.Parse(str);
			} 
			catch 
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Convert object to an Int32 (int)
		/// </summary>
		/// <param name="obj">input object.</param>
		/// <returns>0 if invalid</returns>
		public static int ToInt32(object obj)
		{
			return ToInt32(obj, 0);
		}

		/// <summary>
		/// Convert an object to an Int32 (int).
		/// </summary>
		/// <param name="obj">The input object.</param>
		/// <param name="defaultValue">The return value if *str* is null or invalid.</param>
		/// <returns>The <code>Int32</code>-value of parameter *obj* or *defaultValue* if invalid.</returns>
		public static int ToInt32(object obj, int defaultValue)
		{
			if (obj == null)
				return defaultValue;
			return ToInt32 (obj.ToString(), defaultValue);
		}


		/// <summary>
		/// Convert an object to an Int32 (int).
		/// </summary>
		/// <param name="str">The input string.</param>
		/// <param name="defaultValue">The return value if *str* is null or invalid.</param>
		/// <returns>The <code>Int32</code>-value of parameter *str* or *defaultValue* if invalid.</returns>
		public static int ToInt32(string str, int defaultValue)
		{
			if (str == null)
			{
				return defaultValue;
			}
			try 
			{
				return int.Parse(str);
			} 
			catch 
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Convert an object to an Int32 (int).
		/// </summary>
		/// <param name="str">The input string.</param>
		/// <returns>0 if invalid; else the integer</returns>
		public static int ToInt32(string str)
		{
			return ToInt32(str, 0);
		}

		public static int ToInt(string str, int defaultValue)
		{
			return ToInt32(str, defaultValue);
		}

		public static int ToInt(string str)
		{
			return ToInt32(str, 0);
		}


		public static Int16 ToInt16(string str, Int16 defaultValue)
		{
			if (str == null)
			{
				return defaultValue;
			}
			try 
			{
				return Int16.Parse(str);
			} 
			catch 
			{
				return defaultValue;
			}
		}

		public static Int16 ToShort(string str, Int16 defaultValue)
		{
			return ToInt16(str, defaultValue);
		}

		public static bool ToBool(string str, bool defaultValue)
		{
			if (str == null)
			{
				return defaultValue;
			}
			try 
			{
				return bool.Parse(str);
			} 
			catch 
			{
				return defaultValue;
			}
		}

		public static float ToFloat(string str, float defaultValue)
		{
			if (str == null)
			{
				return defaultValue;
			}
			try 
			{
				return float.Parse (str);
			} 
			catch 
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Get the <code>CharacterCaseMode</code> for one character
		/// </summary>
		/// <param name="c">the character</param>
		/// <returns><code>CharacterCaseMode</code></returns>
		public static CharacterCaseModes GetCharacterMode(char c)
		{
			if (Char.IsUpper(c))
			{
				return CharacterCaseModes.Upper;
			} 
			else if (Char.IsLower(c)) 
			{
				return CharacterCaseModes.Lower;
			} 
			else 
			{
				return CharacterCaseModes.None;
			}
		}

		/// <summary>
		/// Get the <code>CharacterCaseMode</code> for a whole string
		/// </summary>
		/// <param name="s">beeing the the string</param>
		/// <returns><code>CharacterCaseMode</code></returns>
		public static CharacterCaseModes GetCharacterMode(string s)
		{
			CharacterCaseModes lastMode = CharacterCaseModes.None;
			if (s == null)
			{
				return lastMode;
			}
			// Characters without case do not change the mode once it is set, but a leading one
			// leaves it None until a cased char appears.
			foreach (char c in s) 
			{
				CharacterCaseModes mode = GetCharacterMode(c);
				if (lastMode == CharacterCaseModes.None)
				{
					lastMode = mode;
				}
				else if (mode != CharacterCaseModes.None && lastMode != mode)
				{
					return CharacterCaseModes.Mixed;
				}
			}
			return lastMode;
		}


		/// <summary>
		/// Capatilizes a word, change first char to uppercase, tail to lowercase (if no mixed case is detected)
		/// </summary>
		/// <param name="word">the <code>string</code> to capitalize. If <code>null</code> it is returned unaltered as by <code>ToString</code>.</param>
		/// <returns>a capatilized string</returns>
		public static string Capitalize(string word)
		{
			if (word == null)
			{
				return word;
			}
			if (word.Length == 0)
			{
				return word;
			}
			CharacterCaseModes mode = GetCharacterMode(word);
			// Mixed-case words keep their tail, e.g. "McDonald" stays as is, while "HELLO" becomes
			// "Hello".
			if (mode != CharacterCaseModes.Mixed)
			{
				word = word.ToLower();
			}
			return word.ToUpper ()[0] + word.Substring (1);
		}

		/// <summary>
		/// Convert a hyphenized string to PascalNotation. If the string is already pascalcase, it returns the string unaltered. 
		/// Only underscore is allowed as hyphen.
		/// </summary>
		/// <param name="s">the <code>string</code> to convert.</param>
		/// <returns>the string in pascal notation.</returns>
		public static string HyphenToPascal(string s)
		{
			if (s == null)
			{
				return s;
			}
			if (s.Length == 0)
			{
				return s;
			}
			if (s.IndexOf("_") > -1)
			{
				// Empty pieces from doubled or edge underscores are dropped because Capitalize
				// returns them unchanged, e.g. "a__b" gives "AB".
				string [] words = s.Split('_');
				StringBuilder buf = new StringBuilder();
				for (int i = 0; i < words.Length; i++)
				{
					buf.Append (Capitalize(words[i]));
				}
				s = buf.ToString();
			} 
			else 
			{
				s = Capitalize(s);
			}
			return s;
		}

		/// <summary>
		/// Convert a PascalCase string to camelCase string. If the string is already camelCase, it returns the string unaltered.
		/// If eg a s = "SomePascal" it returns "somePascal".
		/// 
		/// </summary>
		/// <param name="s">the <code>string</code> in PascalCase.</param>
		/// <returns>the string in camelCase.</returns>
		public static string PascalToCamel(string s)
		{
			if (s == null)
			{
				return s;
			}
			if (s.Length == 0)
			{
				return s;
			}
			return s.ToLower()[0] + s.Substring(1);
		}

		/// <summary>
		/// Convert PascalCase string to an underscore-hyphenated string
		/// </summary>
		/// <param name="s">The string.</param>
		/// <returns>the string with words separated by underscore</returns>
		public static string PascalToHyphen(string s)
		{
			return PascalToHyphen(s, "_");
		}

		/// <summary>
		/// Convert PascalCase string to a custom-hyphenated string
		/// </summary>
		/// <param name="s">The string.</param>
		/// <returns>the string with words separated by <code>hyphen</code> string</returns>
		public static string PascalToHyphen(string s, string hyphen)
		{
			if (s == null)
			{
				return s;
			}
			if (s.Length == 0)
			{
				return s;
			}
			// The lookbehind skips the first character so no hyphen is put at the start; only
			// ASCII A-Z starts a new word, e.g. "SomeName" gives "some_name".
			s = Regex.Replace(s, @"(?<=.)([A-Z])", hyphen + "$1");
			return s.ToLower();
		}

		/// <summary>
		/// Repeat a string number of times, like Perl x or PHP str_repeat()
		/// </summary>
		/// <param name="str">The original string.</param>
		/// <param name="times">how many times to repeat</param>
		/// <returns>the catenation of <code>str</code> times x<code>times</code></returns>
		public static string Repeat (string str, int times)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str");
			}
			// Zero is allowed and yields an empty string.
			if (times < 0)
			{
				throw new ArgumentException("Cant enter a value for times that is less than 1", "times");
			}
			StringBuilder ret = new StringBuilder ("");
			for (int i = 0; i < times; i++)
			{
				ret.Append(str);
			}
			return ret.ToString();
		}
	}


}
