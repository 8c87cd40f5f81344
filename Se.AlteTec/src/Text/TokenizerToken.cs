using System;

namespace Se.AlteTec.Text
{
	public class TokenizerToken
	{
		public string Source
		{
            get
            {
                return m_source;
            }
        }
        public bool IsStartToken = false;
		/// <summary>
		/// The length of this token
		/// </summary>
		public int Length
		{
            get
            {
                return _length;
            }
        }
        public GroupToken GroupingToken = null;
        protected string m_source = null;
        protected int m_index = -1;
        [System.CLSCompliant(false)]
        protected int _length;
        [System.CLSCompliant(false)]
        protected string _value = null;
        [System.CLSCompliant(false)]
        protected bool _valueChanged = false;
        /// <summary>
		/// The index of this token in the source string
		/// </summary>
		public int Index
		{
            get
            {
                return m_index;
            }
        }
		/// <summary>
		/// The index of the first character that is not a part of this string incase this is the last string and all text was parsed.
		/// </summary>
		public virtual int EndIndex
		{
            get
            {
                return Index + Length;
            }
        }
		public virtual string Value
		{
            get
            {
                if (_value == null)
                {
                    _value = m_source.Substring(Index, Length);
                }
                return _value;
            }
            set
            {
                // Compares against the lazily read Value, so the first assignment also caches the
                // source slice; setting the same text leaves _valueChanged false.
                if (Value != value)
                {
                    _value = value;
                    _valueChanged = true;
                }
            }
        }
        public virtual string InnerValue
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

		/// <summary>
		/// Creates a new instance.
		/// </summary>
        protected TokenizerToken()
        { 
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="index">The start index of the token in the source string.</param>
        /// <param name="length">The length of the token in the source string.</param>
        /// <param name="source">The source string that the tokenizer is parsing.</param>
        public TokenizerToken(int index, int length, string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // Index must point inside the source, so an empty source string can never hold a token
            // and a token can never start at Source.Length.
            if (index < 0 || index >= source.Length)
            {
                throw new ArgumentOutOfRangeException("index is out of range\nIndex:" + index + "\nSource length:" + source.Length);
            }
            // Zero length is allowed; a token may end exactly at Source.Length. Example: source
            // length 10, index 7 allows length 0 to 3.
            if (length < 0 || length + index > source.Length)
            {
                throw new ArgumentOutOfRangeException("length is out of range\nIndex:" + index + "\nLength:" + length + "\nSource length:" + source.Length);
            }
            m_index = index;
            _length = length;
            m_source = source;
        }

		public override string ToString()
		{
            return Value;
        }
        public TokenizerToken Clone(GroupTokenList groupTokens)
        {
            // Uses the parameterless constructor, which skips the range checks; the fields are
            // filled in afterwards by CopyFieldsToClone.
            TokenizerToken clone = new TokenizerToken();
            CopyFieldsToClone(clone, groupTokens);
            return clone;
        }
        protected void CopyFieldsToClone(TokenizerToken clone, GroupTokenList groupTokens)
        {
            if (GroupingToken != null)
            {
                // The grouping token is cloned through groupTokens, so the clone refers to the
                // GroupToken from that list, not to this token's own.
                clone.GroupingToken = GroupingToken.Clone(groupTokens) as GroupToken;
            }
            clone.IsStartToken = IsStartToken;
            clone.m_source = m_source;
            clone.m_index = m_index;
            clone._length = _length;
            // The cached value and the changed flag are copied together so an edited token stays
            // edited in the clone.
            clone._value = _value;
            clone._valueChanged = _valueChanged;
        }
    }
}
