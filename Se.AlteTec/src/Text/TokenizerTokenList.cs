using System;
using System.Collections;

namespace Se.AlteTec.Text
{
	/// <summary>
	/// Strongly typed list of tokens. Unless AllowOverlappingGroups is set, Add keeps the tokens
	/// sorted by position and without overlap.
	/// </summary>
	public class TokenizerTokenList : CollectionBase
	{
        
        #region Constructors
		public TokenizerTokenList() : base()
		{
		}

        public TokenizerTokenList(bool allowOverlappingGroups)
            : base()
        {
            this.AllowOverlappingGroups = allowOverlappingGroups;
        }
        #endregion

        #region Data members
        /// <summary>
        /// When true, Add and AddRange append without checks; ordering is then restored by calling
        /// Sort.
        /// </summary>
        public bool AllowOverlappingGroups = false;
        #endregion


		public TokenizerToken this[int i]
		{
			get { return (TokenizerToken) this.List[i]; }
			set { this.List[i] = value; }
		}

        public new int Add(TokenizerToken tokenizerToken)
        {
            // Going through InnerList skips the OnInsert and OnValidate type checks.
            if (AllowOverlappingGroups)
                return InnerList.Add(tokenizerToken);


            int lastEndIndex = 0;

            TokenizerToken lastItem;

            if (base.Count > 0)
            {
                lastItem = this[base.Count - 1];
                // The common case is a token that starts at or after the end of the last item, and
                // it is appended directly. Example: the last item covers 3..7 and the new token
                // starts at 7, so it is appended.
                lastEndIndex = lastItem.EndIndex;
            }
            
            if (tokenizerToken.Index >= lastEndIndex)
                return base.List.Add(tokenizerToken);

            // Otherwise a gap between existing tokens is searched for; there is no gap when the
            // new token overlaps one.
            int insertIndex = GetInsertIndex(tokenizerToken.Index, tokenizerToken.EndIndex);
            if (insertIndex == -1)
            {
                throw new ArgumentOutOfRangeException("tokenizerToken", "The token is overlapping existing tokens in the list. unable to enter it in the list.");
            }
            Insert(insertIndex,tokenizerToken);
            return insertIndex;
        }

        public void AddRange(TokenizerTokenList list)
        {
            if (AllowOverlappingGroups)
            {
                InnerList.AddRange(list);
            }
            else
            {
                // Each token goes through Add, so the first overlapping token throws and leaves
                // the tokens added before it in place.
                foreach (TokenizerToken token in list)
                    Add(token);
            }
        }

		public void Remove(TokenizerToken tokenizerToken)
		{
			this.List.Remove(tokenizerToken);
		}

		public int GetIndex(TokenizerToken tokenizerToken)
		{
			for (int i=0; i < this.Count; i++)
			{
				if (this[i] == tokenizerToken) return i;
			}
			return -1;
		}

		public void Insert(int index, TokenizerToken tokenizerToken)
		{
			this.List.Insert(index, tokenizerToken);
		}
		/// <summary>
		/// Gets the index for which to insert a new token in a list of tokens where overlapping are not allowed.
		/// </summary>
		/// <param name="tokenStartIndex">The start index of the token to be inserted</param>
		/// <param name="tokenEndIndex">The end index of the token to be inserted</param>
		/// <returns>-1 if not possible to insert line else the index to insert the line to</returns>
		public int GetInsertIndex(int tokenStartIndex, int tokenEndIndex)
		{
			// Scans the gaps between consecutive items, comparing each item's end with the next
			// item's start. Example: with items 0..4 and 10..12, a token 5..8 fits before index 1,
			// so the result is 1. A token 3..6 overlaps the first item, so the result is -1.
			int lastEndIndex = 0;
			int insertIndex = -1;
			for (int i = 0; i < this.Count; i++)
			{
				if (lastEndIndex > tokenStartIndex)
				{
					return insertIndex;
				}
				
				// are we still looking.
				TokenizerToken currentItem = this[i];
				if (tokenStartIndex >= lastEndIndex && tokenEndIndex <= currentItem.Index)
				{
                    insertIndex = i;
				}
				// Once a gap has been recorded, the next iteration returns it, because it is the
				// first gap that fits.
				if (insertIndex > -1 && insertIndex != i)
					return insertIndex;   // we have found an empty spot.. use it...
				lastEndIndex = currentItem.EndIndex;
			}
			if (insertIndex > -1)
				return insertIndex; // else use the last position..

			// After the last item, a token that starts at or past its end is appended.
			if (tokenStartIndex >= lastEndIndex) 
				return this.Count;

			return -1;
		}

        /// <summary>
        /// Gets the token that matches (starts before/at and ends after) the specified index.
        /// </summary>
        /// <param name="index">The offset that should be inside the token</param>
        /// <returns>The matching token or null if no token contains the index</returns>
        public TokenizerToken GetTokenAt(int index)
        {
            foreach (TokenizerToken token in this)
            {
                // EndIndex is exclusive, so an offset equal to a token's end does not count as
                // inside it.
                if (token.Index <= index && token.EndIndex > index)
                    return token;
            }
            
            return null;
        }

        public void Sort()
        {
            // Passing the comparer is what makes group tokens and end tokens sort correctly; the
            // default comparer cannot compare tokens.
            InnerList.Sort(TokenizerTokenComparer.Instance);
        }

        #region ICloneable implementation 
        /// <summary>
        /// Each token is cloned with the new groupTokens list, so that the clones refer to rules in
        /// that list. The clone keeps the overlap setting.
        /// </summary>
        public virtual object Clone(GroupTokenList groupTokens)
        {
            TokenizerTokenList clone = new TokenizerTokenList(this.AllowOverlappingGroups);
            foreach (TokenizerToken token in this)
                clone.Add(token.Clone(groupTokens));
            return clone;
        }

        #endregion

		public TokenizerTokenEnumerator GetEnumeratorForGroupingToken(GroupToken groupingToken)
		{
			return GetEnumeratorForGroupingToken(groupingToken, false);
		}

		public TokenizerTokenEnumerator GetEnumeratorForGroupingToken(GroupToken groupingToken, bool backwards)
		{
			return new TokenizerTokenEnumerator(this, groupingToken, backwards);
		}

        public TokenizerToken GetLastTokenByGroupingToken(GroupToken groupingToken)
        {
            // The first token the backwards enumerator yields is the last one in the list.
            foreach (TokenizerToken token in this.GetEnumeratorForGroupingToken(groupingToken, true))
            {
                return token;
            }
            return null;
        }

        public TokenizerToken GetFirstTokenByGroupingToken(GroupToken groupingToken)
        {
            foreach (TokenizerToken token in this.GetEnumeratorForGroupingToken(groupingToken))
            {
                return token;
            }
            return null;
        }


		#region Require TokenizerToken

		protected override void OnInsert(int index, object value)
		{
			if (!(value is TokenizerToken)) 
				throw new ArgumentException("value must be of type TokenizerToken.", "value");
		}

		protected override void OnRemove(int index, object value)
		{
			if (!(value is TokenizerToken)) 
				throw new ArgumentException("value must be of type TokenizerToken.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is TokenizerToken)) 
				throw new ArgumentException("newValue must be of type TokenizerToken.", "newValue");
		}

		protected override void OnValidate(object value)
		{
			if (! (value is TokenizerToken)) 
				throw new ArgumentException("value must be of type TokenizerToken.");
		}

		#endregion


	}

    /// <summary>
    /// List of group tokens belonging to one parent group. Insert, remove and set keep each token's
    /// _parentList pointing at the list that holds it.
    /// </summary>
    public class TokenizerGroupTokenList: TokenizerTokenList
    {
        #region Constructors

        internal TokenizerGroupTokenList() : this (null)
        {
		}

		internal TokenizerGroupTokenList(TokenizerGroupToken parent) : base()
		{
			this._parent = parent;
		}
        #endregion

        #region Data members

        internal TokenizerGroupToken _parent = null;

        #endregion

        #region Indexer
		new public TokenizerGroupToken this[int i]
		{
			get { return (TokenizerGroupToken) this.List[i]; }
			set { this.List[i] = value; }
		}

        #endregion

        #region Public Methods

		public TokenizerGroupToken CreateEmptyTokenAt(int index, GroupToken groupingToken)
		{
			if (this._parent == null)
				throw new ApplicationException("Can't create an empty token if no parent TokenizerGroupToken exists.");
			TokenizerToken theExistingToken = this.GetTokenAt(index);

			// An existing group may share the offset only by starting exactly at it. An offset
			// inside the body of a group is rejected.
			if (theExistingToken != null && theExistingToken.Index != index)
				throw new ArgumentOutOfRangeException("index", "Can't create an empty token at the supplied index since it is already occupied by a group.");

            // The new group has zero width at the offset, for its outer and inner range alike, and
            // is owned by the same parent.
            theExistingToken = new TokenizerGroupToken(this._parent, index, 0, index, 0, groupingToken, this._parent.Source);

			this.Add(theExistingToken);
			
			return theExistingToken as TokenizerGroupToken;
		}
        #endregion

        #region Index management

        public int Add(TokenizerGroupToken tokenizerGroupToken)
        {
            return base.Add(tokenizerGroupToken);
        }

        public void Remove(TokenizerGroupToken tokenizerGroupToken)
        {
            this.List.Remove(tokenizerGroupToken);
        }

        public int GetIndex(TokenizerGroupToken tokenizerGroupToken)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] == tokenizerGroupToken) return i;
            }
            return -1;
        }

		public void Insert(int index, TokenizerGroupToken tokenizerGroupToken)
		{
			this.List.Insert(index,tokenizerGroupToken);
		}

        #endregion
        
        #region Token finding

		/// <summary>
		/// Gets an group (and any indexes succed it) at a specified offset.
		/// </summary>
		public TokenizerGroupToken GetGroupTokenAt(int index)
		{
			TokenizerGroupToken token = null;

			foreach (TokenizerGroupToken groupToken in this)
			{
				if (groupToken.Index <= index && groupToken.EndIndex > index)
				{
					// Descends into the child groups, so the deepest group that contains the
					// offset is returned.
					if (null == (token = groupToken.Groups.GetGroupTokenAt(index)))
						return groupToken;
					return token;
				}
			}
			return null;
		}



		/// <summary>
		/// Returns yes if the specified offset is positioned inside any groking token.
		/// </summary>
		public bool IsInGroup(int index)
		{
			return IsInGroup(index, index);
		}

		/// <summary>
		/// Returns yes if the specified token is positioned inside any groking token.
		/// </summary>
		public bool IsInGroup(TokenizerToken token)
		{
			return IsInGroup(token.Index, token.EndIndex);
		}

        /// <summary>
        /// Returns yes if the specified offsets is positioned inside any groking token.
        /// </summary>
        public bool IsInGroup(int startIndex, int stopIndex)
        {
            foreach (TokenizerGroupToken groupToken in this)
            {
                // True when the range starts inside a group, ends inside one, or encloses the
                // start of one. Example: group 5..10 and range 2..6 match by the third test.
                if (
                    (groupToken.Index <= startIndex && groupToken.EndIndex > startIndex) ||
                    (groupToken.Index < stopIndex && groupToken.EndIndex >= stopIndex) ||
					(startIndex <= groupToken.Index && stopIndex > groupToken.Index)
                    )
                    return true;
            }
			return false;
        }

		/// <summary>
		/// Returns yes if the specified offset is insied a group..
		/// </summary>
		public bool IsInGroupContents(int index)
		{
			return IsInGroupContents(index, index);
		}



		/// <summary>
		/// Returns yes if the specified token is inside a group
		/// </summary>
		public bool IsInGroupContents(TokenizerToken token)
		{
			return IsInGroupContents(token.Index, token.EndIndex);
		}

		/// <summary>
		/// Returns yes if the specified offset is inside a group
		/// </summary>
		public bool IsInGroupContents(int startIndex, int stopIndex)
		{
			foreach (TokenizerGroupToken groupToken in this)
			{
				// Same test, but against the inner range, so a range that touches only the start
				// or end token of a group does not count. Unlike IsInGroup, the stop offset here
				// is compared as exclusive.
				if (
					(groupToken.InnerIndex <= startIndex && groupToken.InnerEndIndex > startIndex) ||
					(groupToken.InnerIndex <= stopIndex && groupToken.InnerEndIndex > stopIndex) ||
					(startIndex <= groupToken.InnerIndex && stopIndex > groupToken.InnerIndex)
					)
					return true;
			}	

			return false;
		}





        #endregion
        
        #region Traversing 
        public int IndexOf(TokenizerGroupToken token)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] == token) return i;
            }
            return -1;
        }


        internal TokenizerGroupToken NextSibling(TokenizerGroupToken token)
        {
            int i = this.IndexOf(token);
            if (i == -1)
                throw new ApplicationException("The supported token is not part of this collection");
            if (i + 1 < this.Count)
                return this[i + 1];
            return null;
        }

        internal TokenizerGroupToken PreviousSibling(TokenizerGroupToken token)
        {
            int i = this.IndexOf(token);
            if (i == -1)
                throw new ApplicationException("The supported token is not part of this collection");
            if (i > 0)
                return this[i - 1];
            return null;
        }


        #endregion
        
        #region ICloneable Members

        public override object Clone(GroupTokenList groupTokens)
        {
            return Clone(null, groupTokens);
        }

        /// <summary>
        /// Each cloned child is added to a list owned by the given parent, so its _parentList
        /// points at the new list.
        /// </summary>
        public object Clone(TokenizerGroupToken parent, GroupTokenList groupTokens)
        {
            TokenizerGroupTokenList clone = new TokenizerGroupTokenList(parent);
            foreach (TokenizerGroupToken token in this)
                clone.Add(token.Clone(groupTokens));
            return clone;
        }

        #endregion

        #region Require TokenizerGroupToken

        protected override void OnInsert(int index, object value)
        {
            if (!(value is TokenizerGroupToken))
                throw new ArgumentException("value must be of type TokenizerGroupToken.", "value");
        }

        protected override void OnRemove(int index, object value)
        {
            if (!(value is TokenizerGroupToken))
                throw new ArgumentException("value must be of type TokenizerGroupToken.", "value");
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (!(newValue is TokenizerGroupToken))
                throw new ArgumentException("newValue must be of type TokenizerGroupToken.", "newValue");
        }

        protected override void OnValidate(object value)
        {
            if (!(value is TokenizerGroupToken))
                throw new ArgumentException("value must be of type TokenizerGroupToken.");
        }

        #endregion 

        protected override void OnClear()
        {
            // Runs before the list is emptied, so every token is still there to detach.
            foreach (TokenizerGroupToken token in this)
            {
                token._parentList = null;
            }
            base.OnClear();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            TokenizerGroupToken o = value as TokenizerGroupToken;
            o._parentList = this;
            base.OnInsertComplete(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            TokenizerGroupToken o = value as TokenizerGroupToken;
            o._parentList = null;
            base.OnRemoveComplete(index, value);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            TokenizerGroupToken oldToken = oldValue as TokenizerGroupToken;
            oldToken._parentList = null;
            TokenizerGroupToken token = newValue as TokenizerGroupToken;
            token._parentList = this;
            base.OnSetComplete(index, oldValue, newValue);
        }

    }

	public class TokenizerTokenComparer : IComparer
	{
        #region constructor
		private TokenizerTokenComparer()
		{
		}
        #endregion
        #region Singelton
		public static readonly TokenizerTokenComparer Instance = new TokenizerTokenComparer();
        #endregion

        #region IComparer members

        /// <summary>
        /// Objects that are not tokens compare as equal, which leaves their order to the sort.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is TokenizerGroupToken && y is TokenizerGroupToken)
                return Compare(x as TokenizerGroupToken,y as TokenizerGroupToken);

            if (x is TokenizerToken && y is TokenizerToken)
                return Compare(x as TokenizerToken, y as TokenizerToken);

            return 0;
        }

        #endregion

        /// <summary>
        /// Compare sorts on start index first. Then on length. With grouping tokens before normal tokens and end tokens before start tokens
        /// </summary>
        public int Compare(TokenizerToken x, TokenizerToken y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int ret = x.Index.CompareTo(y.Index); // sort the beginning of the tokens first...
            // At the same offset, an end token comes before a start token, so a group that is
            // closing is closed before a new one opens at the same place.
            if (ret == 0 && x.IsStartToken != y.IsStartToken) // same start position but differents in start/end token.
            {
                // if they are on the same position there end token must always be before
                // a start token...
                if (x.IsStartToken == false)
                    return -1;
                return 1;
            }

            if (ret == 0) // sort the longest token before the shorter ones in name...
                ret = y.Length.CompareTo(x.Length);
            if (ret == 0) // now I know that x and y is (nearly) equal - Tokens or Groups...and the token with the same start
            {
                // A group token comes ahead of a plain token of the same span. The two-way check
                // also returns -1 when both are groups, so the order is not symmetric in that
                // case.
                if (x is TokenizerGroupToken) return -1; // put the tokens after the group tokens since tokens will 
                if (y is TokenizerGroupToken) return 1;  // then be deleted alltogether...
            }

            return ret;
        }


        /// <summary>
        /// Comperator used when sorting grouping tokens.. they are sorted so that longest tokens are before a group starting at the same 
        /// character offset
        /// </summary>
        public int Compare(TokenizerGroupToken x, TokenizerGroupToken y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int ret = x.Index.CompareTo(y.Index); // sort the beginning of the tokens first...
            

            if (ret == 0) // sort the longest token before the shorter ones in name...
                ret = y.Length.CompareTo(x.Length);
            
			if (ret == 0)
				ret = y.InnerIndex.CompareTo(x.InnerIndex);
            return ret;
        }
	}
}
