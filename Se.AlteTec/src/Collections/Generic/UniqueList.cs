using System.Collections.ObjectModel;

namespace Se.AlteTec.Collections.Generic
{
	/// <summary>
	/// A list that holds each item once: adding an item it already holds does nothing.
	/// </summary>
	public class UniqueList<T> : Collection<T>
	{
		protected override void InsertItem(int index, T item)
		{
			if (!Contains(item))
				base.InsertItem(index, item);
		}
	}
}
