namespace Se.AlteTec.Text
{
	/// <summary>
	/// Serves as a data that is not a group inside a StringTokenizer
	/// </summary>
	public class ItemToken : TokenizerToken
	{
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="index">The start index of the token in the source string.</param>
        /// <param name="length">The length of the token in the source string.</param>
        /// <param name="source">The source string that the tokenizer is parsing</param>
		public ItemToken(int index,int length,string source) : base(index,length,source)
		{
		}
	}
}
