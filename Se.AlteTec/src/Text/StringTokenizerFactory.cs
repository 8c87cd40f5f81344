/*
 * Holds one set of tokenizer settings and builds a new StringTokenizer from them for each Tokenize
 * call. The fields start from the base-class defaults, and reassigning one affects only tokenizers
 * created afterwards.
 */
using System.Text.RegularExpressions;

namespace Se.AlteTec.Text
{
    public class StringTokenizerFactory
    {
        public string[] Delimiters = TokenizerGroupToken.DefaultDelimiters;
        public RegexOptions DelimiterOptions = TokenizerGroupToken.DefaultDelimiterOptions;
        public GroupTokenList GroupTokens = null;
        public RegexOptions GroupOptions = TokenizerGroupToken.DefaultGroupOptions;
        public bool IncludeWhiteSpaceInDelimiters = TokenizerGroupToken.DefaultIncludeWhiteSpaceInDelimiters;

        public StringTokenizerFactory()
        {
            
        }

        public StringTokenizerFactory(string[] delimiters, RegexOptions delimiterOptions, GroupTokenList groupTokens, RegexOptions groupOptions, bool includeWhiteSpaceInDelimiters)
        {
            this.Delimiters = delimiters;
            this.DelimiterOptions =   delimiterOptions;
            this.GroupTokens = groupTokens;
            this.GroupOptions = groupOptions;
            this.IncludeWhiteSpaceInDelimiters = includeWhiteSpaceInDelimiters;
        }
      

        public void SetDelimiters(params string[] delimiters)
        {
            this.Delimiters = delimiters;
        }

        public StringTokenizer Tokenize(string source)
        {
            return Tokenize(source, this.Delimiters);
        }

        public StringTokenizer Tokenize(string source, params string[] delimiters)
        {
            // Every tokenizer gets the same GroupTokens list, not a copy, and subscribes to its
            // change event, so editing that list clears the cached groups of all of them.
            return new StringTokenizer(source, delimiters, DelimiterOptions, GroupTokens, GroupOptions, IncludeWhiteSpaceInDelimiters);
        }

        /// <summary>
        /// A preset with the default grouping rules, case-insensitive delimiter and group matching,
        /// and whitespace included in the delimiters.
        /// </summary>
        public static StringTokenizerFactory CreateGenericStringTokenizerFactory()
        {
            StringTokenizerFactory factory = new StringTokenizerFactory();
            factory.GroupTokens = GroupTokenList.DefaultGroupTokens;
            factory.DelimiterOptions = RegexOptions.IgnoreCase;
            factory.GroupOptions = RegexOptions.IgnoreCase;


            factory.IncludeWhiteSpaceInDelimiters = true;

            return factory;
           
        }

    }
}
