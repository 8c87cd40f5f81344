/*
 * Walks a StringTokenizer's source from left to right. It merges the top-level groups and parsed
 * tokens by offset and returns the text between them as ItemToken objects. LastEndIndex marks how
 * far output has got, and groups or tokens starting before it are passed over. Current gives each
 * item's Value unless the mode includes ReturnTokens.
 */
using System;
using System.Collections;

namespace Se.AlteTec.Text
{
	public class StringTokenizerEnumerator : IEnumerator, IEnumerable
	{
		int GroupPosition = -1;
		StringTokenizer Tokenizer;
		int TokenPosition = -1;

		/// <summary>
		/// Offset just past the last item returned.
		/// </summary>
		int LastEndIndex = 0;

		private int NextTokenIndex
		{
			get
			{
				if (TokenPosition+1 < Tokenizer.ParsedTokens.Count) 
				{
					return Tokenizer.ParsedTokens[TokenPosition+1].Index;
				}
				return -1;
			}
		}

		private int NextGroupIndex
		{
			get
			{
				if (GroupPosition+1 < Tokenizer.Groups.Count) 
				{
					return Tokenizer.Groups[GroupPosition+1].Index;
				}
				return -1;
			}
		}

        TokenizerEnumerationModes Mode = TokenizerEnumerationModes.IncludeTokens;

        bool ReturnText
        {
            get { return (Mode & TokenizerEnumerationModes.ReturnTokens) == 0; }
        }

        TokenizerToken _currentToken = null;

		public object Current 
		{
			get
			{
                if (ReturnText)
                    return this._currentToken.Value;
                
				return _currentToken;
			}
		}
		
		public StringTokenizerEnumerator(StringTokenizer tokenizer) : this(tokenizer, TokenizerEnumerationModes.IncludeTokens)
		{
		}

		public StringTokenizerEnumerator(StringTokenizer tokenizer, TokenizerEnumerationModes mode)
		{
			Tokenizer = tokenizer;
            Mode = mode;
		}

		public void Reset()
		{
			TokenPosition = -1;
			GroupPosition = -1;
			LastEndIndex = 0;
		}

		public bool MoveNext()
		{
			int nextGroupIndex;
			// Skips groups starting inside output already returned; -1 means no groups remain.
			while ((nextGroupIndex = NextGroupIndex)<LastEndIndex) 
			{
				if (nextGroupIndex < 0)
					break;
				GroupPosition ++;
			}

			int nextTokenIndex;
			while ((nextTokenIndex = NextTokenIndex)<LastEndIndex) 
			{
				if (nextTokenIndex < 0)
					break;
				TokenPosition ++;
			}

	
			if (nextGroupIndex > -1)
			{
				// A group is chosen only when it starts strictly before the next token, so on a
				// tie the token comes first. With LastEndIndex 0 and the next group at 4, the text
				// from 0 to 4 is returned first, then the group on the next call.
				if (nextTokenIndex == -1 || nextGroupIndex < nextTokenIndex)
				{
					if (LastEndIndex < nextGroupIndex)
					{
						_currentToken = new ItemToken(LastEndIndex, nextGroupIndex - LastEndIndex, Tokenizer.Source );
						LastEndIndex = nextGroupIndex;
						return true;
					}
					else
					{
						_currentToken = Tokenizer.Groups[++GroupPosition];
						LastEndIndex =_currentToken.EndIndex;
						return true;
					}
				}
			}

			if (nextTokenIndex > -1)
			{
				if (LastEndIndex < nextTokenIndex)
				{
					_currentToken = new ItemToken(LastEndIndex, nextTokenIndex-LastEndIndex, Tokenizer.Source );
					LastEndIndex = nextTokenIndex;
					return true;
				}
				else
				{
					_currentToken = Tokenizer.ParsedTokens[++TokenPosition];
					LastEndIndex =_currentToken.EndIndex;
					return true;
				}
			}

			// Any text left after the last group or token becomes the final item.
			if (LastEndIndex < Tokenizer.Source.Length) 
			{
				_currentToken = new ItemToken(LastEndIndex, Tokenizer.Source.Length-LastEndIndex,Tokenizer.Source );
				LastEndIndex = Tokenizer.Source.Length;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns itself, so one instance is walked once unless Reset is called.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this;
		}
	}
}
