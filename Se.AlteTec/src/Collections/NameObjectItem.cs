using System.Collections;

namespace Se.AlteTec.Collections
{
	/// <summary>
	/// An object with a name to show for it, for example in a combo box.
	/// </summary>
	public class NameObjectItem
	{
		private readonly string _name;
		private readonly object _value;

		public NameObjectItem(string name, object value)
		{
			_name = name;
			_value = value;
		}

		public string Name
		{
			get { return _name; }
		}

		public object Value
		{
			get { return _value; }
		}

		public override string ToString()
		{
			return _name;
		}

		/// <summary>
		/// An item for each object, named by the object's property propertyName.
		/// </summary>
		public static ArrayList CreateArrayList(ICollection values, string propertyName)
		{
			ArrayList list = new ArrayList();
			foreach (object value in values)
			{
				object name = value.GetType().GetProperty(propertyName).GetValue(value, null);
				list.Add(new NameObjectItem(name == null ? null : name.ToString(), value));
			}
			return list;
		}
	}
}
