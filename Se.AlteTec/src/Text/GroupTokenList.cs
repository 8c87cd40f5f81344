using System;
using System.Collections;

namespace Se.AlteTec.Text
{
	/// <summary>
	/// Strongly typed list of grouping rules. Every change raises CollectionChanged, so a tokenizer
	/// can drop what it parsed with the old rules.
	/// </summary>
	public class GroupTokenList : CollectionBase
	{
		public event EventHandler CollectionChanged;

		public GroupToken this[int i]
		{
			get { return (GroupToken) this.List[i]; }
			set { this.List[i] = value; }
		}

		public int Add(GroupToken groupToken)
		{
			return this.List.Add(groupToken);
		}

		public GroupToken Add(string startToken, string endToken)
		{
			GroupToken groupToken = new GroupToken(startToken, endToken);
			Add(groupToken);
			return groupToken;
		}

		/// <summary>
		/// The first token that equals the given one by value, or null.
		/// </summary>
		public GroupToken GetEqualGroupToken(GroupToken groupToken)
		{
			foreach (GroupToken token in this)
			{
				if (token.Equals(groupToken))
					return token;
			}
			return null;
		}

		/// <summary>
		/// Clones every token through groupTokens, so tokens shared between lists stay shared.
		/// A null groupTokens starts a new set of clones.
		/// </summary>
		public GroupTokenList Clone(GroupTokenList groupTokens)
		{
			if (groupTokens == null)
				groupTokens = new GroupTokenList();
			GroupTokenList clone = new GroupTokenList();
			foreach (GroupToken token in this)
				clone.Add((GroupToken) token.Clone(groupTokens));
			return clone;
		}

		/// <summary>
		/// Quotes and brackets, each of which may hold other groups.
		/// </summary>
		public static GroupTokenList DefaultGroupTokens
		{
			get
			{
				GroupTokenList list = new GroupTokenList();
				list.Add("\"", "\"");
				list.Add("'", "'");
				list.Add("(", ")");
				list.Add("[", "]");
				list.Add("{", "}");
				return list;
			}
		}

		protected override void OnValidate(object value)
		{
			if (!(value is GroupToken))
				throw new ArgumentException("value must be of type GroupToken.", "value");
		}

		protected override void OnInsertComplete(int index, object value) { OnCollectionChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnCollectionChanged(); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { OnCollectionChanged(); }
		protected override void OnClearComplete() { OnCollectionChanged(); }

		private void OnCollectionChanged()
		{
			if (CollectionChanged != null)
				CollectionChanged(this, EventArgs.Empty);
		}
	}
}
