/*
 * Finds nested groups in a source string. Each grouping rule's regular expressions are run over
 * the source, the matches are sorted by offset, and a recursive pass pairs start and end matches
 * into a tree of TokenizerGroupToken objects. The tree is built on the first read of Groups and
 * then cached. A new source, a new grouping list, new group options or any change to the list's
 * contents clears both the cached groups and the parsed tokens, so the next read parses again. The
 * recursive pass shares two position fields, which ConnectGroupTokens resets before each run.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Text
{
	public class StringTokenizer : TokenizerGroupToken, IEnumerable, ICloneable
	{
        
		#region Constructors
		public StringTokenizer() : base()
		{
			// do nothing
		}

		/// <summary>
		/// Goes through SetSource so the offsets and lengths are set from the string; a null source
		/// leaves the index at -1 and the length at 0.
		/// </summary>
		public StringTokenizer(string source) : base()
		{
            SetSource(source);
		}

        public StringTokenizer(string source, params string[] delimiters) : this(source)
        {
            this.Delimiters = delimiters;
        }

        public StringTokenizer(string source, RegexOptions delimiterOptions, params string[] delimiters) : this(source, delimiters)
        {
            this.DelimiterOptions = delimiterOptions;
        }

        /// <summary>
        /// Grouping tokens are assigned through the property, so this tokenizer subscribes to the
        /// list's change event; the list itself is kept, not copied.
        /// </summary>
        public StringTokenizer(string source, string[] delimiters, RegexOptions delimiterOptions, GroupTokenList groupingTokens, RegexOptions groupOptions, bool includeWhiteSpaceInDelimiters) : this(source, delimiters)
        {
            this.DelimiterOptions = delimiterOptions;
            this.GroupingTokens = groupingTokens;
            this.GroupOptions = groupOptions;
            this.IncludeWhiteSpaceInDelimiters = includeWhiteSpaceInDelimiters;
        }
        
        #endregion

        #region Data members

        private GroupTokenList _groupingTokens = null;
        private RegexOptions _groupOptions = DefaultGroupOptions;

        #endregion

        #region Public Properties

        /// <summary>
        /// Hides the base property so every assignment goes through SetSource and clears the cached
        /// groups and tokens.
        /// </summary>
        public new string Source
		{
			get { return base.Source; }
			set { this.SetSource(value); }
		}


        public GroupTokenList GroupingTokens
        {
            get 
            {
                // Never returns null: a missing list is created through the setter, which also
                // hooks up the change handler.
                if (this._groupingTokens == null)
                    this.GroupingTokens  = new GroupTokenList();
                return this._groupingTokens; 
            }
            set 
            {
                // Assigning the same list again does nothing. Otherwise the handler moves from the
                // old list to the new one, so only the current list can clear this tokenizer's
                // caches, and both caches are dropped.
                if (_groupingTokens != value)
                {
                    if (_groupingTokens != null)
                        _groupingTokens.CollectionChanged -= new EventHandler(GroupingTokens_CollectionChanged);
                    this._groupingTokens = value;
                    _groupingTokens.CollectionChanged += new EventHandler(GroupingTokens_CollectionChanged);
                    this._parsedTokens = null;
                    this.m_groups = null;
                }
            }
        }

        public RegexOptions GroupOptions
        {
            get { return _groupOptions; }
            set
            {
                // Clearing the caches matters because every rule whose own RegexOptions is zero is
                // matched with this value on the next parse.
                if (_groupOptions != value)
                {
                    this._groupOptions = value;
                    this._parsedTokens = null;
                    this.m_groups = null;
                }
            }
        }

        public override TokenizerGroupTokenList Groups
        {
            get
            {
                // Takes the same lock as SetSource, so the source cannot be replaced mid-parse and
                // two concurrent first reads do not both parse.
                lock (this)
                {
                    if (this.m_groups == null)
                        m_groups = this.ParseGroups();
                    return this.m_groups;
                }
            }
        }


        #endregion

        #region Public methods

		public void SetSource(string source)
		{
			lock (this)
			{
				if (m_source != source)
				{
					this.m_source = source;

					// With a null source the index is -1 and the length 0; otherwise the range
					// covers the whole string, and the inner range starts equal to the outer one.
					if (m_source == null)
					{
						this.m_index = -1;
						this._length = 0;
					}
					else
					{
						this.m_index = 0;
						this._length = m_source.Length;
					}
					this._innerIndex = this.m_index;
					this._innerLength = this._length;
					this._parsedTokens = null;
					this.m_groups = null;
				}
			}
		}

        public IEnumerator GetEnumerator()
        {
            return this.GetEnumerator(TokenizerEnumerationModes.IncludeTokens).GetEnumerator();
        }
      
        public IEnumerable GetEnumerator(TokenizerEnumerationModes mode)
        {
            return new StringTokenizerEnumerator(this, mode);
        }

        public IEnumerable GetTokenEnumerator()
        {
            return GetEnumerator(TokenizerEnumerationModes.DefaultTokens);
        }


        #endregion
        
        #region ICloneable Members

        public object Clone()
        {
            StringTokenizer clone = new StringTokenizer();
            CopyFieldsToClone(clone);
            return clone;
        }

        protected void CopyFieldsToClone(StringTokenizer clone)
        {
            // The grouping-token list is cloned first, so that the cloned tokens reference the
            // clone's own GroupToken instances; the setter attaches the change handler.
            clone.GroupingTokens = this.GroupingTokens.Clone(null);
            // Assigned directly, skipping the cache clearing in the setters, which a fresh clone
            // does not need.
            clone._groupOptions = this._groupOptions;
            clone._ignoreMismatchingTokens = this._ignoreMismatchingTokens;
            this.CopyFieldsToClone(clone, clone._groupingTokens);
        }



        #endregion

        #region TokenizerGroupToken implementations

        /// <summary>
        /// Selects a top-level group by its position in Groups, which may trigger a parse;
        /// positions outside 0 to Count-1 throw.
        /// </summary>
        public TokenizerToken GetGroupToken(int no)
        {
            if (no < 0 || no >= this.Groups.Count)
                throw new ArgumentOutOfRangeException(no + " is out of range");
            return this.Groups[no];
        }

        /// <summary>
        /// Selects by character offset instead: returns the first top-level group with Index &lt;=
        /// offset &lt; EndIndex, or null; nested groups are not searched.
        /// </summary>
        public TokenizerToken GetGroupTokenAt(int index)
        {
           return this.Groups.GetTokenAt(index);

        }


        #endregion

        #region Private methods 

        TokenizerGroupTokenList ParseGroups()
        {
            // Overlaps are allowed here because start, end and whole-group matches of different
            // rules can cover the same characters; ConnectGroupTokens settles which ones survive.
            TokenizerTokenList foundGroupTokens = new TokenizerTokenList(true);
            if (this.Source != null && this.GroupingTokens != null && this.GroupingTokens.Count > 0)
            {
                foreach (GroupToken grToken in this.GroupingTokens)
                {
                    // A rule's own options win unless they are zero (RegexOptions.None); for
                    // example, a rule with IgnoreCase keeps it even when GroupOptions is
                    // Multiline.
                    RegexOptions groupOptions = (grToken.RegexOptions == 0 ? GroupOptions : grToken.RegexOptions);
                    // A rule with a GroupingExpression is matched in one piece, and each match is
                    // marked as a start token of that rule. Otherwise the start and end
                    // expressions are matched separately and paired later.
                    if (grToken.GroupingExpression != null)
                    {
                        string groupExpression = "(?:" + grToken.GroupingExpression + ")";
                        MatchCollection groupExpressionMatches = Regex.Matches(Source, groupExpression, groupOptions);
                        TokenizerTokenList foundTokens = ParseMatches(groupExpressionMatches, grToken);
                        foreach (TokenizerToken tok in foundTokens)
                        {
                            tok.GroupingToken = grToken;
                            tok.IsStartToken = true;
                        }
                        foundGroupTokens.AddRange(foundTokens);
                    }
                    else
                    {
                        string startExpression = "(?:" + grToken.StartTokenExpression + ")";
                        MatchCollection startTokenExpressionMatches = Regex.Matches(Source, startExpression, groupOptions);
                        TokenizerTokenList foundTokens = ParseMatches(startTokenExpressionMatches, null);
                        foreach (TokenizerToken tok in foundTokens)
                        {
                            tok.GroupingToken = grToken;
                            tok.IsStartToken = true;
                        }
                        foundGroupTokens.AddRange(foundTokens);
                        // The end expression is searched only when the rule had at least one start
                        // match, so a rule whose start never occurs adds nothing.
                        if (foundTokens.Count > 0)
                        {
                            string endExpression = "(?:" + grToken.EndTokenExpression + ")";
                            MatchCollection endTokenExpressionMatches = Regex.Matches(Source, endExpression, groupOptions);
                            foundTokens = ParseMatches(endTokenExpressionMatches, null);
                            foreach (TokenizerToken tok in foundTokens)
                            {
                                tok.GroupingToken = grToken;
                                tok.IsStartToken = false;
                            }
                            foundGroupTokens.AddRange(foundTokens);
                        }
                    }



                }

                // TokenizerTokenComparer orders by start offset; at equal offsets it puts end
                // tokens before start tokens and longer matches first. The left-to-right scan in
                // ConnectGroupTokens depends on this order.
                foundGroupTokens.Sort();
                return this.ConnectGroupTokens(foundGroupTokens);
            }
            else
            {
                return new TokenizerGroupTokenList(null);
            }
        }

        /// <summary>
        /// Source offset up to which tokens have been used by accepted groups; tokens that start
        /// before it are dropped.
        /// </summary>
        private int lastCompletedGroupEndIndex = 0;
        /// <summary>
        /// Position in the found-token list of the last accepted token, lowered as tokens before it
        /// are removed.
        /// </summary>
        private int lastCompletedGroupIndex = -1;

        TokenizerGroupTokenList ConnectGroupTokens(TokenizerTokenList foundGroupTokens)
        {
            // Both fields are shared by every level of the recursion and must start fresh, or a
            // new parse would skip tokens because of an earlier one.
            lastCompletedGroupEndIndex = 0;
            lastCompletedGroupIndex = -1;
            TokenizerGroupTokenList groups = new TokenizerGroupTokenList(null);
            FindRelatedGroupTokenAndPopulateList(groups, foundGroupTokens, 0,null,0);
            return groups;
        }

        private static StringTokenizer _defaultGroupingTokenizer = null;
        /// <summary>
        /// This tokenizer is prepared only to use the Defaut tokeners in the GroupTokenList class as grouping tokens
        /// </summary>
        public static StringTokenizer DefaultGroupingTokenizer 
        {
            get
            {
                if (_defaultGroupingTokenizer == null)
                {
                    _defaultGroupingTokenizer = new StringTokenizer();
                    _defaultGroupingTokenizer.GroupingTokens = GroupTokenList.DefaultGroupTokens;
                }
                // Each read returns a new clone, so callers can change the source or settings
                // without touching the shared template or each other's copies.
                return _defaultGroupingTokenizer.Clone() as StringTokenizer;
            }
        }

        private bool _ignoreMismatchingTokens = false;

        /// <summary>
        /// When true, a start token with no matching end token is dropped from the groups instead
        /// of raising an ApplicationException.
        /// </summary>
        public bool IgnoreMismatchingTokens
        {
            get { return _ignoreMismatchingTokens; }
            set { _ignoreMismatchingTokens = value; }
        }

        /// <summary>
        /// Scans foundGroupTokens from startIndex and adds groups to list, recursing for each
        /// accepted start token with that token as the enclosing one. It returns the position of
        /// the end token that closes startToken, or -1 if the list runs out. Unused tokens are
        /// removed from foundGroupTokens in place, so a position returned by a deeper call refers
        /// to the list after its removals.
        /// </summary>
        int FindRelatedGroupTokenAndPopulateList(TokenizerGroupTokenList list, TokenizerTokenList foundGroupTokens, int startIndex, TokenizerToken startToken, int level)
        {
            for (int i = startIndex; i < foundGroupTokens.Count; i++)
            {
                TokenizerToken token = foundGroupTokens[i];
                bool remove = false;
                // Tokens inside a group already closed, or inside the current start match, fail
                // this test and are removed.
                if (token.Index >= lastCompletedGroupEndIndex)
                {
                    if (token.GroupingToken != null)
                    {

                        // A token that already is a TokenizerGroupToken is accepted as a finished
                        // group, but only where the enclosing rule allows nested groups and the
                        // token's rule allows that parent; no children are searched for it.
                        if ((startToken == null || startToken.GroupingToken.CanContainOtherGroups) && token is TokenizerGroupToken)
                        {
                            if (token.GroupingToken.CanExistInGroupingToken(startToken == null ? null : startToken.GroupingToken))
                            {
                                list.Add(token as TokenizerGroupToken);
                                remove = true;
                                lastCompletedGroupEndIndex = token.EndIndex;
                                lastCompletedGroupIndex = i;
                            }
                            // no need to found children for group expressions..
                        }
                        else
                        {
                            if (startToken != null && token.GroupingToken == startToken.GroupingToken && token.IsStartToken == false)
                            {
                                // An end match closes the group only if it starts at or after the
                                // end of the start match. For a rule whose start and end are both
                                // a quote, an end match at offset 0 does not close the start match
                                // at 0, which ends at 1.
                                if (token.Index >= startToken.EndIndex)
                                    return i;

                            }

                            // New groups can be opened only at the top level or inside a rule that
                            // can contain other groups; anywhere else the token is removed.
                            if (startToken == null || startToken.GroupingToken.CanContainOtherGroups)
                            {
                                if (token.IsStartToken)
                                {
                                    if (token.GroupingToken.CanExistInGroupingToken(startToken == null ? null : startToken.GroupingToken))
                                    {
                                        // The processed offset moves past the start match before
                                        // the recursive search, so the deeper call ignores tokens
                                        // overlapping it.
                                        TokenizerGroupToken groupToken = new TokenizerGroupToken(this, token);
                                        // update the index to know how far we have processed....
                                        lastCompletedGroupEndIndex = token.EndIndex;
                                        int endIndex = FindRelatedGroupTokenAndPopulateList(groupToken.Groups, foundGroupTokens, i + 1, token,level+1);
                                        // endIndex > i means the deeper call found a closing
                                        // token; -1 means it ran out of tokens.
                                        if (endIndex > i)
                                        {
                                            TokenizerToken endToken = foundGroupTokens[endIndex];
                                            groupToken.SetEndToken(endToken);
                                            list.Add(groupToken);
                                            // skip al the tokens already processed
                                            i = endIndex;
                                            remove = true;
                                            // update the index to know how far we have processed....
                                            lastCompletedGroupEndIndex = endToken.EndIndex;
                                            lastCompletedGroupIndex = i;
                                        }
                                        else if (!IgnoreMismatchingTokens)
                                        {
                                            throw new ApplicationException("Source is not well formatted according to the set rules. Missing end token for start token " + Regex.Escape(token.Value) + " at " + token.Index);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A rejected token is removed and i steps back, so the loop revisits the slot the
                // next token shifted into. If the stepped-back i falls below
                // lastCompletedGroupIndex, that index is lowered by one to follow the shift, and
                // the scan resumes just after it.
                if (!remove)
                {
                    foundGroupTokens.RemoveAt(i);
                    i--;
                    if (i < lastCompletedGroupIndex)
                    {
                        lastCompletedGroupIndex--;
                        i = lastCompletedGroupIndex;
                    }
                }

            }

            // The list ended before any token closed startToken.
            return -1;
        }


        /// <summary>
        /// Raised when the grouping list's contents change, so edits to the rules take effect on
        /// the next read.
        /// </summary>
        private void GroupingTokens_CollectionChanged(object sender, EventArgs e)
        {
            this._parsedTokens = null;
            this.m_groups = null;
        }



        #endregion
    }
}
