/*
 * Models a bracketed span of a shared source string as a start token, inner text and end token,
 * all kept as index ranges into that source. The inner text is split into pieces by delimiter
 * matches, and the pieces are read by index or through Split. Delimiter matches that the
 * child-group list reports are dropped, so they do not split the parent. Child groups come from
 * the lazily built Groups list and reach back through Parent and siblings for PreGroupText and
 * PostGroupText. Edits made through Value, InnerValue, StartToken or EndToken are held apart from
 * the source and applied only when ModifiedValue or GetModifiedValue rebuild the text, which
 * recurses into children. Changing any delimiter setting drops the cached parse and the child
 * list, and both are rebuilt on the next read.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace Se.AlteTec.Text
{
	/// <summary>
	/// A TokenizerGroupToken contains one or more TokenizerTokens.<br/>
	/// It also has it's own delimiters that divide the TokenizerGroupToken into its own TokenizerTokens.
	/// </summary>
    public class TokenizerGroupToken : TokenizerToken
    {
        /// <summary>
        /// Full control over the Delimiters that separate this groups TokenizerTokens.<br/>
        /// If you use regular expressions make sure that you are not using look-ahead or look-behind REGEX
        /// </summary>
        /// <example>A delimiter can be a regular expression, for example "[-]+" which will place all
        /// series of alternating '-' in one delimiter.
        /// 
        /// Multiple delimiters are posbile, for example ( "SourceToken|DestinationToken")</example>

        public string[] Delimiters
        {
            get
            {
                return _delimiters;
            }
            set
            {
                // Assigning the same array reference does nothing. Any other array, even one with
                // equal contents, discards the cached delimiter matches and the child-group list,
                // and both are rebuilt from the new settings on the next read.
                if (value != _delimiters)
                {
                    _delimiters = value;
                    _parsedTokens = null;
                    m_groups = null;
                }
            }
        }

        /// <summary>
        /// Use these options when matching the delimiters. Good to alter ignore case.
        /// </summary>
        public RegexOptions DelimiterOptions
        {
            get
            {
                return _delimiterOptions;
            }
            set
            {
                // Invalidates the same caches as Delimiters, so the next access reparses with
                // these options.
                if (value != _delimiterOptions)
                {
                    _delimiterOptions = value;
                    _parsedTokens = null;
                    m_groups = null;
                }
            }
        }
        /// <summary>
        /// If set to true, the Delimiters are used as regular expressions, otherwise they are matched as plain text.
        /// </summary>
        public bool TreatDelimitersAsRegularExpressions
        {
            get
            {
                return _treatDelimitersAsRegularExpressions;
            }
            set
            {
                // The flag changes whether delimiters are escaped when the pattern is built, so
                // the cached parse no longer matches and is dropped.
                if (_treatDelimitersAsRegularExpressions != value)
                {
                    _treatDelimitersAsRegularExpressions = value;
                    _parsedTokens = null;
                    m_groups = null;
                }
            }
        }
        /// <summary>
        /// The number of elements inside the TokenizerGroupToken
        /// </summary>
        public int Count
        {
            get
            {
                // There is one more piece than there are delimiters. Inner text "a,b,c" with
                // delimiter "," has two matches, so Count is 3. With no match, Count is 1 and
                // piece 0 is the whole inner text, even when that text is empty. Reading this
                // triggers parsing if nothing is cached.
                return ParsedTokens.Count + 1;
            }
        }

        /// <summary>
        /// Gets the data in one of the tokens or delimiters
        /// </summary>
        public string this[int index]
        {
            get
            {
                // Defaults to reading a piece, not a delimiter.
                return this[index, false];
            }
        }
        /// <summary>
        /// Gets the data in a token or delimiter with a specific index
        /// </summary>
        /// <param name="index">Index to token or delimiter (0-Count -2 or Count -1 if getDeslimiter=false) </param>
        /// <param name="getDelimiter">If true, the method returns a delimiter</param>
        public string this[int index, bool getDelimiter]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException("index", "Index " + index + " is out of range (0-" + (Count - 1) + ")");
                }
                if (getDelimiter)
                {
                    // There is one delimiter fewer than pieces, so the last index has none.
                    if (index == Count - 1)
                    {
                        return null;
                    }
                    // Returns the matched delimiter text, which also holds any surrounding
                    // whitespace matched when IncludeWhiteSpaceInDelimiters is on.
                    return ParsedTokens[index].Value;
                }
                else
                {
                    // Piece i runs from the end of delimiter i - 1 to the start of delimiter i.
                    // The first piece starts and the last ends at this group's inner bounds.
                    int startSubstring = InnerIndex;
                    int endSubstring = InnerEndIndex;
                    if (index > 0)
                    {
                        startSubstring = ParsedTokens[index - 1].EndIndex;
                    }
                    if (index < Count - 1)
                    {
                        endSubstring = ParsedTokens[index].Index;
                    }
                    // Example: source "(a,b)" with InnerIndex 1, InnerEndIndex 4 and one delimiter
                    // at 2 of length 1. Piece 0 is Substring(1, 1) = "a" and piece 1 is
                    // Substring(3, 1) = "b".
                    return Source.Substring(startSubstring, endSubstring - startSubstring);
                }
            }
        }
        /// <summary>
        /// Holds the delimiter matches inside the inner text, in match order, with those that
        /// Groups.IsInGroup reports removed. Parsed on first read and cached until a delimiter
        /// setting changes.
        /// </summary>
        protected internal TokenizerTokenList ParsedTokens
        {
            get
            {
                if (_parsedTokens == null)
                {
                    _parsedTokens = ParseTokens();
                }
                return _parsedTokens;
            }
        }
        /// <summary>
        /// The child-group list is created on first read with this group as owner. Setting _parent
        /// lets each member reach this group through Parent.
        /// </summary>
        public virtual TokenizerGroupTokenList Groups
        {
            get
            {
                if (m_groups == null)
                {
                    m_groups = new TokenizerGroupTokenList(this);
                    m_groups._parent = this;
                }
                return m_groups;
            }
        }


        /// <summary>
        /// Returns the owner of the list holding this group, or null while no list has set
        /// _parentList, as with a fresh Clone.
        /// </summary>
        public TokenizerGroupToken Parent
        {
            get
            {
                if (_parentList == null)
                {
                    return null;
                }
                return _parentList._parent;
            }
        }
        private TokenizerGroupTokenList ParentList
        {
            get
            {
                return _parentList;
            }
        }
        /// <summary>
        /// The index in the source string of the first character after the StartToken.
        /// </summary>
        public int InnerIndex
        {
            get
            {
                return _innerIndex;
            }
        }
        /// <summary>
        /// The length of the data between the StartToken and the EndToken.
        /// </summary>
        public int InnerLength
        {
            get
            {
                return _innerLength;
            }
        }
        /// <summary>
        /// The index in the source string of the first character of the EndToken.
        /// </summary>
        public virtual int InnerEndIndex
        {
            get
            {
                // For a group made from a start token alone, InnerLength is still -1 until
                // SetEndToken runs, so this returns InnerIndex - 1.
                return InnerIndex + InnerLength;
            }
        }
        /// <summary>
        /// Returns the actual DataString inside the TokenizerGroupToken, not including StartToken or EndToken
        /// </summary>
        public override string InnerValue
        {
            get
            {
                // Cached on first read. After a set, the cache holds the edited text instead of
                // the source slice.
                if (_innerValue == null)
                {
                    _innerValue = Source.Substring(InnerIndex, InnerLength);
                }
                return _innerValue;
            }
            set
            {
                // Comparing through the getter fills the cache first, so assigning text equal to
                // the source leaves _innerValueChanged false. Once it is set, GetModifiedValue
                // emits this text in place of the inner source and skips the child groups.
                if (InnerValue != value)
                {
                    _innerValue = value;
                    _innerValueChanged = true;
                }
            }
        }
        /// <summary>
        /// Returns the whole DataString of the TokenizerGroupToken, including StartToken and EndToken
        /// </summary>
        public override string Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // base.Value returns the cached _value, so reads after an edit return the new
                // text. _valueChanged makes GetModifiedValue return _value in place of the start
                // token, inner part and end token.
                if (base.Value != value)
                {
                    _value = value;
                    _valueChanged = true;
                }
            }
        }
        /// <summary>
        /// Returns the value of this token and all sub tokens including changes in the Value or InnerValue property.
        /// </summary>
        public string ModifiedValue
        {
            get
            {
                // Rebuilds the text over this group's full range, Index to EndIndex, applying
                // edits to this group and its descendants.
                return GetModifiedValue();
            }
        }
        /// <summary>
        /// Returns the StartToken of this token or null
        /// </summary>
        public string StartToken
        {
            get
            {
                if (_startToken == null)
                {
                    // Takes the text from Index up to InnerIndex. It is empty for groups that
                    // ParseMatches builds from a single capture, whose start length is 0. An
                    // assigned value replaces this text in ModifiedValue output but does not move
                    // InnerIndex.
                    _startToken = Source.Substring(Index, InnerIndex - Index);
                }
                return _startToken;
            }
            set
            {
                _startToken = value;
            }
        }
        /// <summary>
        /// Returns the EndToken of this token or null
        /// </summary>
        public string EndToken
        {
            get
            {
                if (_endToken == null)
                {
                    // Length - (InnerEndIndex - Index) is the span from InnerEndIndex to EndIndex.
                    // Example: Index 5, Length 6 and InnerEndIndex 9 give Substring(9, 2).
                    // SetEndToken clears this cache.
                    _endToken = Source.Substring(InnerEndIndex, Length - (InnerEndIndex - Index));
                }
                return _endToken;
            }
            set
            {
                _endToken = value;
            }
        }
        /// <summary>
        /// Should whitespaces '\s*' (C# REGEX) be added to either side of the Delimiters.<br/>
        /// If true, then the tokens will only contain data without whitespaces in either start or end of string.
        /// </summary>
        public bool IncludeWhiteSpaceInDelimiters
        {
            get
            {
                return _includeWhiteSpaceInDelimiters;
            }
            set
            {
                if (value != _includeWhiteSpaceInDelimiters)
                {
                    // Toggling changes the pattern ParseTokens builds, so the caches are dropped.
                    _includeWhiteSpaceInDelimiters = value;
                    _parsedTokens = null;
                    m_groups = null;
                }
            }
        }
        /// <summary>
        /// Gets the text from the end of this TokenizerGroupToken to the next sibling or the parents inner end index.
        /// </summary>
        public string PostGroupText
        {
            get
            {
                // An instance from the parameterless constructor has no source and yields empty
                // text.
                if (m_source == null)
                {
                    return "";
                }
                if (_postGroupText == null)
                {
                    // Covers the gap after this group: up to the next sibling's Index, else to the
                    // parent's InnerEndIndex, else to the end of Source. Example: in
                    // "(a[b]c[d]e)", [b] spans 2..5 and [d] starts at 6, giving "c". [d] has no
                    // next sibling, so its text runs from 9 to the parent's InnerEndIndex 10,
                    // giving "e". Computed once and then cached.
                    int startIndex = EndIndex;
                    int endIndex;
                    TokenizerGroupToken token = NextSibling();
                    if (token == null)
                    {
                        token = Parent;
                        if (token == null)
                        {
                            endIndex = Source.Length;
                        }
                        else
                        {
                            endIndex = Parent.InnerEndIndex;
                        }
                    }
                    else
                    {
                        endIndex = token.Index;
                    }
                    _postGroupText = Source.Substring(startIndex, endIndex - startIndex);
                }
                return _postGroupText;
            }
        }
        /// <summary>
        /// Gets the text from the parents inner index or previous sibling to the start of this group.
        /// </summary>
        public string PreGroupText
        {
            get
            {
                if (m_source == null)
                {
                    return "";
                }
                if (_preGroupText == null)
                {
                    // Mirrors PostGroupText. The gap runs from the previous sibling's EndIndex,
                    // else from the parent's InnerIndex, else from 0, up to Index. For [b] in
                    // "(a[b]c[d]e)" that is Substring(1, 1) = "a".
                    int startIndex;
                    int endIndex = Index;
                    TokenizerGroupToken token = PreviousSibling();
                    if (token == null)
                    {
                        token = Parent;
                        if (token == null)
                        {
                            startIndex = 0;
                        }
                        else
                        {
                            startIndex = Parent.InnerIndex;
                        }

                    }
                    else
                    {
                        startIndex = token.EndIndex;

                    }
                    _preGroupText = Source.Substring(startIndex, endIndex - startIndex);
                }
                return _preGroupText;
            }
        }



        /// <summary>
        /// Starting values for new instances. They are static and not readonly, so changing them
        /// affects instances created afterwards. Every default-initialized instance starts with the
        /// same DefaultDelimiters array object. The constructors that take a parent then overwrite
        /// these with the parent's settings.
        /// </summary>
        internal static string[] DefaultDelimiters = new string[] { "," };
        internal static RegexOptions DefaultDelimiterOptions = RegexOptions.None;
        internal static RegexOptions DefaultGroupOptions = RegexOptions.None;
        internal static bool DefaultIncludeWhiteSpaceInDelimiters = true;

        private string[] _delimiters = DefaultDelimiters;
        private RegexOptions _delimiterOptions = DefaultDelimiterOptions;
        private bool _treatDelimitersAsRegularExpressions = false;
        /// <summary>
        /// Lazy cache of delimiter matches; null means not yet parsed or invalidated.
        /// </summary>
        [System.CLSCompliant(false)]
        protected TokenizerTokenList _parsedTokens = null;
        /// <summary>
        /// Lazy child-group list; null means not yet built.
        /// </summary>
        protected TokenizerGroupTokenList m_groups = null;
        /// <summary>
        /// Set by the list that holds this group; Parent, NextSibling, PreviousSibling and the
        /// pre/post texts all depend on it.
        /// </summary>
        internal TokenizerGroupTokenList _parentList = null;
        /// <summary>
        /// Holds -1 until a constructor or SetEndToken sets the inner bounds.
        /// </summary>
        [System.CLSCompliant(false)]
        protected int _innerIndex = -1;
        [System.CLSCompliant(false)]
        protected int _innerLength = -1;
        /// <summary>
        /// Caches of derived strings; null means compute from Source on the next read.
        /// _innerValueChanged records that _innerValue holds an edit rather than source text.
        /// </summary>
        private string _innerValue = null;
        private bool _innerValueChanged = false;
        private string _startToken = null;
        private string _endToken = null;
        private bool _includeWhiteSpaceInDelimiters = DefaultIncludeWhiteSpaceInDelimiters;
        private string _postGroupText = null;
        private string _preGroupText = null;
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        protected TokenizerGroupToken()
        { 
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        protected internal TokenizerGroupToken(TokenizerGroupToken parentToken, TokenizerToken startToken)
            : base(startToken.Index, startToken.Length, startToken.Source)
        {
            GroupingToken = startToken.GroupingToken;
            // Inner text starts right after the start token. Length still equals the start token's
            // length, and _innerLength stays -1 until SetEndToken supplies the end.
            _innerIndex = Index + startToken.Length;
            // Delimiter settings come from the parent; a null parent or one over different source
            // text throws.
            CopySettingsFromGroupToken(parentToken);
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        protected TokenizerGroupToken(TokenizerGroupToken parentToken, TokenizerToken startToken, TokenizerToken endToken)
            : this(parentToken, startToken.Index, startToken.Length, endToken.Index, endToken.Length, startToken.GroupingToken, startToken.Source)
        {
            // These checks run after the chained constructor, whose own bound and parent checks
            // come first.
            if (startToken.GroupingToken != endToken.GroupingToken)
            {
                throw new ArgumentException("StartToken and EndToken must have the same GroupingToken to match.");
            }
            if (startToken.Source != endToken.Source)
            {
                throw new ArgumentException("StartToken and EndToken can not be collected from different sources");
            }
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        protected internal TokenizerGroupToken(TokenizerGroupToken parentToken, int startTokenIndex, int startTokenLength, int endTokenIndex, int endTokenLength, GroupToken groupingToken, string source)
            : base(startTokenIndex, endTokenIndex + endTokenLength - startTokenIndex, source)
        {
            if (startTokenLength < 0)
            {
                throw new ArgumentException("startTokenLength cannot be negative");
            }
            // Example: a start token at 5 of length 1 and an end token at 9 of length 1 give Index
            // 5, Length 5 (9 + 1 - 5), InnerIndex 6 and InnerLength 3.
            _innerIndex = Index + startTokenLength;
            // An end token that starts inside the start token would give a negative inner length,
            // so it is rejected. The base constructor has already checked that the whole span lies
            // within the source.
            if (endTokenIndex < _innerIndex)
            {
                throw new ArgumentException("endTokenIndex cannot be less than the InnerIndex");
            }
            _innerLength = endTokenIndex - _innerIndex;
            
            GroupingToken = groupingToken;
            CopySettingsFromGroupToken(parentToken);
        }


        /// <summary>
        /// Inherits the delimiter settings, so nested groups split the same way until changed. A
        /// null parent is reported under the parameter name "tokenizer".
        /// </summary>
        private void CopySettingsFromGroupToken(TokenizerGroupToken parentToken)
        {
            if (parentToken == null)
            {
                throw new ArgumentNullException("tokenizer");
            }
            // String != compares contents, so a different string object holding the same text
            // passes.
            if (parentToken.Source != Source)
            {
                throw new ArgumentException("TokenizerGroupToken and StringTokenizer can not be collected from different sources");
            }
            // The delimiter array is shared with the parent, not copied.
            _delimiters = parentToken._delimiters;
            _treatDelimitersAsRegularExpressions = parentToken._treatDelimitersAsRegularExpressions;
            _delimiterOptions = parentToken._delimiterOptions;
            _includeWhiteSpaceInDelimiters = parentToken._includeWhiteSpaceInDelimiters;
        }
        /// <summary>
        /// Gets the index of a delimiter in the source string.
        /// </summary>
        /// <param name="index">Index to delimiter (0-Count -2) </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown if the index is out of bounds.<br/>
        /// Range is 0 - (Count -2) </exception>
        public int GetIndexOfDelimiter(int index)
        {
            // ParsedTokens holds Count - 1 entries.
            if (index < 0 || index > Count - 2)
            {
                throw new ArgumentOutOfRangeException("Index " + index + " is out of range (0-" + (Count - 2) + ")");
            }
            // Returns the start of the delimiter match, which includes any leading whitespace it
            // matched.
            return ParsedTokens[index].Index;
        }
        /// <summary>
        /// Gets the index of a token
        /// </summary>
        /// <param name="index">Index to token (0-Count-1)</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown if the index is out of bounds.<br/>
        /// Range is 0 - (Count - 1)</exception>
        public int GetIndexOfToken(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("Index " + index + " is out of range (0-" + (Count - 1) + ")");
            }
            if (index == 0)
            {
                // The first token starts where this group's inner text starts.
                return InnerIndex;
            }
            else
            {
                // Later tokens start where the preceding delimiter match ends, so whitespace
                // inside that match is not part of the token.
                return ParsedTokens[index - 1].EndIndex;
            }
        }
        /// <summary>
        /// Sets the Delimiters.
        /// </summary>
        /// <param name="delimiters">
		/// The string delimiters to use.
		/// </param>
        public void SetDelimiters(params string[] delimiters)
        {
            // Goes through the property so the caches are invalidated. Passing the current array
            // itself changes nothing, because the setter compares references.
            Delimiters = delimiters;
        }

		/// <summary>
		/// Parses the Tokens inside this TokenizerGroupToken
		/// </summary>
		private TokenizerTokenList ParseTokens()
        {
            // Builds one alternation with each delimiter in a non-capturing group, so plain-text
            // delimiters add no capture groups and ParseMatches falls back to the whole match.
            // Example: "," and ";" give "(?:,)|(?:;)".
            string regex = "";
            foreach (string delimiter in Delimiters)
            {
                if (regex.Length > 0)
                {
                    regex += "|";
                }
                regex += "(?:";
                // Plain-text delimiters are escaped, so "." matches a literal dot rather than any
                // character.
                regex += TreatDelimitersAsRegularExpressions ? delimiter : Regex.Escape(delimiter);
                regex += ")";
            }
            if (IncludeWhiteSpaceInDelimiters)
            {
                // With the single default delimiter "," the pattern becomes \s*(?:,)\s*, so in "a
                // , b" the match is " , " and the pieces come out as "a" and "b".
                regex = @"\s*" + regex + @"\s*";
            }

            // Matches run over this group's inner text only, in source coordinates.
            MatchCollection matches = new Regex(regex, DelimiterOptions).Matches(Source.Substring(0, InnerEndIndex), InnerIndex);
            // Passing null selects the delimiter path, which produces plain TokenizerTokens.
            TokenizerTokenList parsedTokens = ParseMatches(matches,null);
            // Reading Groups here builds the child-group list if needed, so parsing also
            // constructs it.
            if (Groups.Count > 0)
            {
                for (int i = 0; i < parsedTokens.Count; i++)
                {
                    TokenizerToken token = parsedTokens[i];
                    // Matches that Groups.IsInGroup reports are dropped so they do not split this
                    // group. The i-- rechecks the slot that the next entry has shifted into.
                    if (Groups.IsInGroup(token))
                    {
                        parsedTokens.RemoveAt(i);
                        i--;
                    }
                }
            }
            return parsedTokens;
        }

        /// <summary>
        /// Turns regex matches into tokens. With no grouping token, each match becomes a plain
        /// token, as for delimiters. With one, each match becomes a child TokenizerGroupToken that
        /// inherits this group's settings and source.
        /// </summary>
        protected TokenizerTokenList ParseMatches(MatchCollection matches,GroupToken groupingToken)
        {
            TokenizerTokenList list = new TokenizerTokenList();
            foreach (Match match in matches)
            {
                TokenizerToken parsedToken;
                if (groupingToken == null)
                {
                    // A group named Token wins when it captured text. Otherwise the
                    // highest-numbered non-empty group is taken, falling back to group 0, the
                    // whole match, when no capture has text.
                    Group tokenGroup = match.Groups["Token"];
                    if (tokenGroup == null || tokenGroup.Length == 0)
                    {
                        for (int i = match.Groups.Count - 1; i >= 0; i--)
                        {
                            if (match.Groups[i].Length > 0)
                            {
                                tokenGroup = match.Groups[i];
                                break;
                            }
                        }
                    }
                    if (tokenGroup == null)
                    {
                        throw new ApplicationException("The match did not find a token, error in group expression");
                    }
                    parsedToken = new TokenizerToken(tokenGroup.Index, tokenGroup.Length, Source);
                }
                else
                {
                    Group tokenGroup = match.Groups["Token"];
                    parsedToken=null;
                    if (tokenGroup == null || tokenGroup.Length == 0)
                    {
                        // Group 0 plus two captures means the start token and end token were
                        // captured separately. The group then runs from the first capture's start
                        // to the second capture's end, with its inner text between them.
                        if (match.Groups.Count > 3)
                        {
                            throw new ApplicationException("The whole group expression can't contain more than two groups");
                        }
                        else if (match.Groups.Count > 2)
                        {
                            parsedToken = new TokenizerGroupToken(this,match.Groups[1].Index, match.Groups[1].Length, match.Groups[2].Index, match.Groups[2].Length,groupingToken,Source);
                        }
                        else
                        {
                            // With at most one capture, the last group (the capture, or else the
                            // whole match) becomes the content.
                            tokenGroup = match.Groups[match.Groups.Count - 1];
                        }
                    }
                    if (parsedToken == null)
                    {
                        // Builds a group with empty start and end tokens, so its InnerValue is
                        // exactly the chosen text. This path also handles a non-empty Token group.
                        parsedToken = new TokenizerGroupToken(this,tokenGroup.Index,0,tokenGroup.Index+tokenGroup.Length,0,groupingToken,Source);
                    }
                }

                list.Add(parsedToken);
            }
            return list;
        }
        
        /// <summary>
        /// The shorter overloads default searchInGroupTokens to true, the start to 0 and the end to
        /// Source.Length.
        /// </summary>
        public int IndexOf(string value)
        {
            return IndexOf(value,true);
        }
        public int IndexOf(string value, int startIndex)
        {
            return IndexOf(value, startIndex,true);
        }
        /// <summary>
        /// Here count is passed on as an end position in Source, not as a length.
        /// </summary>
        public int IndexOf(string value, int startIndex, int count)
        {
            return IndexOf(value, startIndex, count,true);
        }

        public int IndexOf(string value, bool searchInGroupTokens)
        {
            return IndexOf(value, 0, searchInGroupTokens);
        }
        public int IndexOf(string value, int startIndex, bool searchInGroupTokens)
        {
            return IndexOf(value, startIndex, Source.Length, searchInGroupTokens);
        }

        /// <summary>
        /// Searches all of Source from startIndex, not only this group's inner text, and no match
        /// may run past position count. A hit is skipped when searchInGroupTokens is true and
        /// Groups.IsInGroupContents reports it, or when it is false and Groups.IsInGroup reports
        /// it. The first hit that is not skipped is returned, else -1.
        /// </summary>
        public int IndexOf(string value, int startIndex, int count, bool searchInGroupTokens)
        {
            int maximumIndex = count;

            do
            {
                // The remaining length runs from startIndex to the end position. Example:
                // startIndex 3 and maximumIndex 20 gives 17 on the first pass.
                count = maximumIndex - startIndex;
                int matchIndex = Source.IndexOf(value, startIndex, count);
                if (matchIndex < 0)
                {
                    break;
                }
                if ((searchInGroupTokens && Groups.IsInGroupContents(matchIndex))||(!searchInGroupTokens && Groups.IsInGroup(matchIndex)))
                {
                    // Resuming one character later lets overlapping occurrences be tried: "aa" in
                    // "aaa" is found at 0, then at 1.
                    startIndex = matchIndex + 1;
                }
                else
                {
                    return matchIndex;
                }
            }
            while (startIndex < Source.Length);
            return -1;
        }


        public IEnumerable GetEnumerable(GroupToken groupingToken)
        {
            // Hands the child-group list and the grouping token to GroupTokenEnumerator.
            return new GroupTokenEnumerator(Groups, groupingToken);
        }

        /// <summary>
        /// Closes a group opened from a start token alone. Example: Index 5, InnerIndex 6 and an
        /// end token at 9 of length 2 give InnerLength 3 and Length 6.
        /// </summary>
        public void SetEndToken(TokenizerToken endToken)
        {
            if (Source != endToken.Source)
            {
                throw new ArgumentException("StartToken and EndToken can not be collected from different sources");
            }
            if (endToken.Index < _innerIndex)
            {
                throw new ArgumentException("endTokenIndex cannot be less than the InnerIndex");
            }
            _innerLength = endToken.Index - _innerIndex;
            _length = (endToken.Index + endToken.Length) - Index;
            // Clears the derived text caches so they are recomputed over the new bounds.
            // _startToken, the parsed delimiters and the child list are left as they were.
            _innerValue = null;
            _value = null;
            _endToken = null;
        }

        /// <summary>
        /// Joins the modified text of the children from startToken to endToken, wrapped in this
        /// group's own start and end tokens unless a boundary child is given. An InnerValue edit on
        /// this group itself is not consulted here. Example: "(a[b]c[d]e)" with null, null, true,
        /// true gives "(", "a", "[b]", "c", "[d]", "e", ")" with each child's edits applied. With
        /// false, false the "a" and "e" are left out.
        /// </summary>
        public string GetModifiedValue(TokenizerGroupToken startToken,TokenizerGroupToken endToken,bool addDataBeforeSelection,bool addDataAfterSelection)
        {
            if (Groups.Count == 0)
            {
                // Without children the whole Value is returned, edited or not, and the selection
                // arguments are ignored.
                return Value;
            }
            string value = "";
            int startGroup = 0;
            int endGroup = Groups.Count - 1;
            bool addStartToken = true;
            bool addEndToken = true;
            if (startToken != null)
            {
                startGroup = Groups.GetIndex(startToken);
                addStartToken = false;
            }
            if (endToken != null)
            {
                endGroup = Groups.GetIndex(endToken);
                addEndToken = false;
            }
            // Reversed boundaries are swapped so the loop always runs forward.
            if (startGroup > endGroup)
            {
                int swap = endGroup;
                endGroup = startGroup;
                startGroup = swap;
            }
            if (addStartToken)
            {
                value = StartToken;
            }
            for (int i = startGroup; i <= endGroup; i++)
            {
                TokenizerGroupToken group = Groups[i];
                if (i == startGroup)
                {
                    if (addDataBeforeSelection)
                    {
                        value += group.PreGroupText;
                    }
                }
                value += group.ModifiedValue;
                // Gaps between selected children are always kept; the gap after the last child is
                // added only on request.
                if (i < endGroup || addDataAfterSelection)
                {
                    value += group.PostGroupText;
                }
            }
            if (addEndToken)
            {
                value += EndToken;
            }
            return value;
        }
       
        private string GetModifiedValue()
        {
            // Full-range call used by ModifiedValue.
            return GetModifiedValue(Index, EndIndex);
        }
        /// <summary>
        /// Rebuilds the slice from startIndex to endIndex, in source coordinates, section by
        /// section: start token, inner part, end token. Edits are substituted, and each section
        /// returns early when endIndex falls inside it.
        /// </summary>
        private string GetModifiedValue(int startIndex,int endIndex)
        {
            if (startIndex>endIndex)
            {
                throw new ArgumentOutOfRangeException("startIndex",startIndex,"startIndex is greater than endIndex:"+endIndex);
            }
            if (startIndex < Index || startIndex > EndIndex)
            {
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "startIndex out of range, can be between " + Index + " and " + EndIndex);
            }
            if (endIndex < Index || endIndex > EndIndex)
            {
                throw new ArgumentOutOfRangeException("endIndex", endIndex, "endIndex out of range, can be between " + Index + " and " + EndIndex );
            }
            string value = "";
            if (_valueChanged)
            {
                // A whole-value edit replaces everything. Over the full range, start is 0 and the
                // length is the edited length, so all of _value comes back even when its length
                // differs from Length.
                int start = startIndex - Index;
                int length = _value.Length;
                if (endIndex < EndIndex)
                {
                    length -= Math.Max(0,EndIndex - endIndex - start);
                }
                value = _value.Substring(start, length);
                return value;
            }
            else
            {
                // Start token section: taken whole when the range reaches past the inner part,
                // otherwise truncated.
                if (startIndex <= InnerIndex)
                {
                    if (endIndex >= InnerEndIndex)
                    {
                        value += StartToken;
                        startIndex = InnerIndex; // next section will start at inner index
                    }
                    else
                    {
                        value += StartToken.Substring(0, endIndex - startIndex);
                        return value;
                    }
                }
                if (startIndex <= InnerEndIndex)
                {
                    // An InnerValue edit replaces the inner source together with every child's
                    // output.
                    if (_innerValueChanged)
                    {
                        
                        int start = startIndex - InnerIndex;
                        int length = _innerValue.Length;
                        if (endIndex < InnerEndIndex)
                        {
                            length -= Math.Max(0,InnerEndIndex - endIndex - start);
                        }
                        value += _innerValue.Substring(start, length);
                        startIndex = InnerEndIndex;
                    }
                    else
                    {
                        // Example: "(a[b]c)" with child [b] at 2..5 over range 0..7 gives "(",
                        // then "a" from 1..2, then the child's GetModifiedValue(2, 5), which
                        // recurses into its own edits, then "c" from 5..6, and finally ")" below.
                        for (int i = 0; i < Groups.Count; i++)
                        {
                            TokenizerGroupToken group = Groups[i];
                            int groupIndex = group.Index;
                            int groupEndIndex = group.EndIndex;

                            if (startIndex < groupIndex)
                            {
                                if (endIndex > groupIndex)
                                {
                                    value += Source.Substring(startIndex, groupIndex - startIndex);
                                    startIndex = groupIndex;
                                }
                                else
                                {
                                    value += Source.Substring(startIndex, endIndex - startIndex);
                                    return value;
                                }
                            }
                            if (startIndex <= groupEndIndex)
                            {
                                if (endIndex >= groupEndIndex)
                                {
                                    value += group.GetModifiedValue(startIndex, groupEndIndex);
                                    startIndex = groupEndIndex;
                                }
                                else
                                {
                                    value += group.GetModifiedValue(startIndex, endIndex);
                                    return value;
                                }
                            }
                        }
                        // Copies the source text after the last child up to the inner end.
                        if (startIndex < InnerEndIndex)
                        {
                            if (endIndex > InnerEndIndex)
                            {
                                value += Source.Substring(startIndex, InnerEndIndex - startIndex);
                                startIndex = InnerEndIndex;
                            }
                            else
                            {
                                value += Source.Substring(startIndex, endIndex - startIndex);
                                return value;
                            }
                        }
                    }
                }
                // End token section, truncated when the range stops inside it.
                if (startIndex <= EndIndex)
                {
                    if (endIndex >= EndIndex)
                    {
                        value += EndToken;
                    }
                    else
                    {
                        value += EndToken.Substring(0, endIndex - startIndex);
                        return value;
                    }
                }
            }

            return value;
        }
        public TokenizerGroupToken NextSibling()
        {
            // Returns null when no list holds this group; otherwise the owning list chooses the
            // sibling.
            if (ParentList == null)
            {
                return null;
            }
            return ParentList.NextSibling(this);
        }
        public TokenizerGroupToken PreviousSibling()
        {
            // Same rule as NextSibling, but looking backward.
            if (ParentList == null)
            {
                return null;
            }
            return ParentList.PreviousSibling(this);
        }


        public TokenizerGroupToken Clone(GroupTokenList groupTokens)
        {
            // Builds the copy through the protected parameterless constructor. _parentList is not
            // copied, so the clone has no Parent or siblings. Its PreGroupText and PostGroupText
            // come from the copied caches, or when those are null, from bounds with no parent.
            TokenizerGroupToken clone = new TokenizerGroupToken();
            CopyFieldsToClone(clone,groupTokens);
 	        return clone;
        }
        protected void CopyFieldsToClone(TokenizerGroupToken clone, GroupTokenList groupTokens)
        {
            // Copies source, bounds, value and grouping-token state.
            base.CopyFieldsToClone(clone, groupTokens);

            // Unlike CopySettingsFromGroupToken, this copies the delimiter array, so changing the
            // clone's elements leaves the original unchanged. A null array leaves the clone with
            // DefaultDelimiters from its field initializer.
            if (_delimiters != null)
            {
                clone._delimiters = new string[_delimiters.Length];
                Array.Copy(_delimiters, 0, clone._delimiters, 0, _delimiters.Length);
            }
            clone._delimiterOptions = _delimiterOptions;

            // Caches are cloned only when already built; otherwise the clone builds them lazily
            // from its own settings.
            if (_parsedTokens != null)
            {
                clone._parsedTokens = _parsedTokens.Clone(groupTokens) as TokenizerTokenList;
            }
            if (m_groups != null)
            {
                // The clone is passed as owner of the copied child list.
                clone.m_groups = m_groups.Clone(clone,groupTokens) as TokenizerGroupTokenList;
            }
            clone._innerIndex = _innerIndex;
            clone._innerLength = _innerLength;
            clone._innerValue = _innerValue;
            clone._innerValueChanged = _innerValueChanged;
            clone._startToken = _startToken;
            clone._endToken = _endToken;
            clone._includeWhiteSpaceInDelimiters = _includeWhiteSpaceInDelimiters;
            clone._postGroupText = _postGroupText;
            clone._preGroupText = _preGroupText;
            clone._treatDelimitersAsRegularExpressions = _treatDelimitersAsRegularExpressions;
        }

        public string[] Split()
        {
            // Returns every piece, with delimiters excluded. Example: inner text "a, b,c" with the
            // default "," and whitespace on matches ", " and ",", and yields "a", "b", "c".
            string[] strings = new string[Count];
            for (int i = 0; i < Count; i++)
            {
                strings[i] = this[i];
            }
            return strings;
        }
    }
}
