/*
 * Steps through a token list forward or backward. It yields only tokens whose GroupingToken equals
 * the given one, or every token when none is given, and it is its own enumerable.
 */
using System;
using System.Collections;

namespace Se.AlteTec.Text
{
	public class TokenizerTokenEnumerator : IEnumerator, IEnumerable
	{
		int Pos = -1;
		GroupToken GroupingToken;
		TokenizerTokenList ParentList;

        public TokenizerTokenEnumerator(TokenizerTokenList parentList, GroupToken groupingToken) : this(parentList, groupingToken, false)
		{
		}
		bool Backwards = false;
		public TokenizerTokenEnumerator(TokenizerTokenList parentList, GroupToken groupingToken, bool backwards)
		{
			if (parentList == null)
				throw new ArgumentNullException("parentList");
			this.ParentList = parentList;

			this.GroupingToken = groupingToken;
			this.Backwards = backwards;
			this.Reset();
		}

		public void Reset()
		{
			// Starts one step outside the list on the side it moves from, so the first MoveNext
			// lands on the first or last item.
			this.Pos = Backwards ? this.ParentList.Count : -1;
		}

		public object Current
		{
			get
			{
				if (Pos < 0 || Pos >= ParentList.Count)
					throw new IndexOutOfRangeException("Pos " + Pos + " is out of range");
				return ParentList[Pos];
			}
		}

		public bool MoveNext()
		{
			Pos += Backwards ? -1 : 1;

			// Keeps stepping past tokens of other rules; tokens with no rule are rejected before
			// Equals would be called on a null.
			while (GroupingToken != null && Pos >= 0 && Pos < ParentList.Count && 
				(
				(((TokenizerToken) Current).GroupingToken == null && GroupingToken != null) ||
				!((TokenizerToken) Current).GroupingToken.Equals(GroupingToken)
				)
				)
				Pos += Backwards ? -1 : 1;
			return Pos >= 0 && Pos < ParentList.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return this;
		}
	}
}
