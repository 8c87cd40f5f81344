using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Text
{
	#region Classes

	/// <summary>
	/// This class represents a token that can be used to to group other tokens.
	/// </summary>
	public class GroupToken
	{
		#region Private Members

		private string _groupingExpression = null;
		public RegexOptions RegexOptions = RegexOptions.None;

		/// <summary>
		/// Defaults to the escaped StartToken, so it matches literally unless set. The value is
		/// cached after the first read, so changing StartToken later has no effect here.
		/// </summary>
		public string StartTokenExpression
		{
			get
			{
				if (_startTokenExpression == null && StartToken != null)
				{
					_startTokenExpression = Regex.Escape(StartToken);
				}
				return _startTokenExpression;
			}
			set { _startTokenExpression = value; }
		}

		/// <summary>
		/// Defaults to the escaped EndToken in the same way, with the same caching.
		/// </summary>
		public string EndTokenExpression
		{
			get
			{
				if (_endTokenExpression == null && EndToken != null)
				{
					_endTokenExpression = Regex.Escape(EndToken);
				}
				return _endTokenExpression;
			}
			set { _endTokenExpression = value; }
		}

		public string GroupingExpression
		{
			get { return _groupingExpression; }
		}

		public GroupTokenList PossibleParentGroups
		{
			get
			{
				if (_possibleParentGroups == null)
				{
					_possibleParentGroups = new GroupTokenList();
				}
				return _possibleParentGroups;
			}
		}

		private GroupTokenList _possibleParentGroups = null;

		#endregion

		#region Public Members

		/// <summary>
		/// The name of the token, must also be the key for Tokenizer.GroupTokens.
		/// This is the name of this token when it appears as an opening token.
		/// </summary>
		public string StartToken;

		/// <summary>
		/// This is the name of this token when it appears as a closing token.
		/// </summary>
		public string EndToken;

		/// <summary>
		/// If set to True then this group can contain other child groups.
		/// </summary>
		public bool CanContainOtherGroups;

		private string _startTokenExpression;
		private string _endTokenExpression;

		/// <summary>
		/// Free caller data. It is copied by Clone and ignored by Equals.
		/// </summary>
		public object Tag;

		#endregion

		#region Constructors

		/// <summary>
		/// Used only by Clone, which sets every field itself.
		/// </summary>
		private GroupToken()
		{
		}

		/// <summary>
		/// Constructs a new <see cref="GroupToken"/> from a grouping expression,
		/// with the given start token name.
		/// </summary>
		public GroupToken(string groupingExpression, bool canContainOtherGroups, RegexOptions regexOptions, string startTokenName)
			: this(groupingExpression, canContainOtherGroups, regexOptions)
		{
			StartToken = startTokenName;
		}

		public GroupToken(string groupingExpression, bool canContainOtherGroups, RegexOptions regexOptions)
			: this(groupingExpression, canContainOtherGroups)
		{
			RegexOptions = regexOptions;
		}

		/// <summary>
		/// A grouping-expression token has no StartToken or EndToken, so its start and end
		/// expressions stay null unless they are set.
		/// </summary>
		public GroupToken(string groupingExpression, bool canContainOtherGroups)
		{
			_groupingExpression = groupingExpression;
			CanContainOtherGroups = canContainOtherGroups;
		}

		/// <summary>
		/// Constructs a new <see cref="GroupToken"/>.
		/// </summary>
		/// <param name="startToken">The name of the token, this is the
		/// string that opens the group.</param>
		/// <param name="endToken">The token that ends the group.</param>
		/// <param name="canContainOtherGroups">This group can contain
		/// other groups.</param>
		public GroupToken(string startToken, string endToken, bool canContainOtherGroups)
			: this(startToken, endToken, canContainOtherGroups, null, null)
		{
		}

		public GroupToken(string startToken, string endToken, bool canContainOtherGroups, string startTokenExpression,
		                  string endTokenExpression, RegexOptions regexOptions)
			: this(startToken, endToken, canContainOtherGroups, startTokenExpression, endTokenExpression)
		{
			RegexOptions = regexOptions;
		}

		public GroupToken(string startToken, string endToken, bool canContainOtherGroups, string startTokenExpression,
		                  string endTokenExpression)
		{
			if (startToken == null)
			{
				throw new ArgumentNullException("startToken");
			}
			if (endToken == null)
			{
				throw new ArgumentNullException("endToken");
			}
			StartToken = startToken;
			EndToken = endToken;
			CanContainOtherGroups = canContainOtherGroups;
			_startTokenExpression = startTokenExpression;
			_endTokenExpression = endTokenExpression;
		}

        /// <summary>
        /// Constructs a new <see cref="GroupToken"/>.
        /// </summary>
        /// <param name="startToken">The name of the token, this is the
        /// string that opens the group.</param>
        /// <param name="endToken">The token that ends the group.</param>
        public GroupToken(string startToken, string endToken)
            : this(startToken, endToken, true)
        {
        }

		#endregion

		#region Public Methods

		/// <summary>
		/// Compares by value over every matching field except Tag and PossibleParentGroups. It
		/// reads the lazy expression properties, which may cache escaped values as a side effect.
		/// </summary>
		public bool Equals(GroupToken token)
		{
			if (token == null)
			{
				return false;
			}
			if (token.StartToken != StartToken)
			{
				return false;
			}
			if (token.EndToken != EndToken)
			{
				return false;
			}
			if (token.CanContainOtherGroups != CanContainOtherGroups)
			{
				return false;
			}
			if (token.StartTokenExpression != StartTokenExpression)
			{
				return false;
			}
			if (token.EndTokenExpression != EndTokenExpression)
			{
				return false;
			}
			if (token._groupingExpression != _groupingExpression)
			{
				return false;
			}
			if (token.RegexOptions != RegexOptions)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// An empty PossibleParentGroups means the token may appear in any parent. Otherwise the
		/// parent must be the same instance, since == compares references and not Equals.
		/// </summary>
		public bool CanExistInGroupingToken(GroupToken parentGroupToken)
		{
			if (PossibleParentGroups.Count == 0)
			{
				return true;
			}
			foreach (GroupToken possibleParentGroupToken in PossibleParentGroups)
			{
				if (possibleParentGroupToken == parentGroupToken)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reuses an equal token already in groupTokens. This keeps shared tokens shared in the
		/// copy and ends cycles between parent groups.
		/// </summary>
		public object Clone(GroupTokenList groupTokens)
		{
			GroupToken groupToken = groupTokens.GetEqualGroupToken(this);
			if (groupToken == null)
			{
				groupToken = new GroupToken();
				groupToken.StartToken = StartToken;
				groupToken.EndToken = EndToken;
				groupToken.CanContainOtherGroups = CanContainOtherGroups;
				groupToken._startTokenExpression = _startTokenExpression;
				groupToken._endTokenExpression = _endTokenExpression;
				groupToken._groupingExpression = _groupingExpression;
				groupToken.RegexOptions = RegexOptions;
				groupToken.Tag = Tag;

				// The copy is added before its parents are cloned, so a parent that refers back to
				// this token finds the copy instead of recursing forever.
				groupTokens.Add(groupToken);
				if (_possibleParentGroups != null)
				{
					groupToken._possibleParentGroups = _possibleParentGroups.Clone(groupTokens);
				}
			}
			return groupToken;
		}

		#endregion
	}

	/// <summary>
	/// Used to enumerate the items in a <see cref="TokenizerGroupTokenList"/>.
	/// </summary>
	public class GroupTokenEnumerator : IEnumerator, IEnumerable
	{
		private TokenizerGroupTokenList _list;
		private GroupToken _groupingToken;
		private int _pos = -1;

		public GroupTokenEnumerator(TokenizerGroupTokenList list, GroupToken groupingToken)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}
			_list = list;
			_groupingToken = groupingToken;
		}

		#region IEnumerator and IEnumerable

		/// <summary>
		/// Returns itself, so it can be enumerated only once unless Reset is called between runs.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this;
		}

		public void Reset()
		{
			_pos = -1;
		}

		public object Current
		{
			get
			{
				// Out of range both before the first MoveNext and after the end.
				if (_pos < 0 || _pos >= _list.Count)
				{
					throw new ArgumentOutOfRangeException("Position is out of bounds");
				}
				return _list[_pos];
			}
		}

		public bool MoveNext()
		{
			do
			{
				_pos++;
			} while (_pos < _list.Count && (_groupingToken != null && !_groupingToken.Equals(((TokenizerGroupToken) Current).GroupingToken)));
			return _pos < _list.Count;
		}

		#endregion
	}

	#endregion
}
