using System;

namespace Se.AlteTec
{
	public class EnumUtil
	{
		private EnumUtil()
		{
		}

		/// <summary>
		/// The enum value that the text names (ignoring case), or defaultValue when the text names
		/// none or is empty.
		/// </summary>
		public static object ParseValidEnum(Type enumType, string text, object defaultValue)
		{
			if (StringUtil.IsNullOrEmpty(text))
				return defaultValue;
			try
			{
				object value = Enum.Parse(enumType, text.Trim(), true);
				return Enum.IsDefined(enumType, value) ? value : defaultValue;
			}
			catch (ArgumentException)
			{
				return defaultValue;
			}
		}
	}
}
