using System.Collections;

namespace Se.AlteTec.Data
{
	/// <summary>
	/// A named configuration value that XmlSerializer can read and write.
	/// </summary>
	public class ApplicationConfigurationValue
	{
		public string Name;
		public string Value;

		public ApplicationConfigurationValue()
		{
		}

		public ApplicationConfigurationValue(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}

	/// <summary>
	/// A list of configuration values looked up by name.
	/// </summary>
	public class ApplicationConfigurationValueList : CollectionBase
	{
		public ApplicationConfigurationValue this[int i]
		{
			get { return (ApplicationConfigurationValue) List[i]; }
			set { List[i] = value; }
		}

		/// <summary>
		/// The value of the first item with the name, or defaultValue when there is none.
		/// </summary>
		public string this[string key, string defaultValue]
		{
			get
			{
				foreach (ApplicationConfigurationValue value in List)
				{
					if (value.Name == key)
						return value.Value;
				}
				return defaultValue;
			}
		}

		public int Add(ApplicationConfigurationValue value)
		{
			return List.Add(value);
		}
	}
}
