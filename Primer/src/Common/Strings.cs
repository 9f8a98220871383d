using System;

namespace Primer.Common
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// Number of non-overlapping occurrences of find in source.
		/// </summary>
		/// <param name="source">Text to search.</param>
		/// <param name="find">Text to count; an empty text is never counted.</param>
		/// <param name="ignoreCase">True to compare without regard to case.</param>
		public static int CountOccurrences(string source, string find, bool ignoreCase)
		{
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(find))
			{
				return 0;
			}
			StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			int count = 0;
			for (int pos = source.IndexOf(find, comparison); pos >= 0; pos = source.IndexOf(find, pos + find.Length, comparison))
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// A value as text for dumps: "<null>" for null, "<DBNull>" for DBNull.Value, the hex
		/// digits of a byte array, otherwise the value's own text.
		/// </summary>
		public static string Value2String(object value)
		{
			if (value == null)
			{
				return "<null>";
			}
			if (value == DBNull.Value)
			{
				return "<DBNull>";
			}
			if (value is byte[])
			{
				return BitConverter.ToString((byte[])value);
			}
			return Convert.ToString(value);
		}

		/// <summary>
		/// Length of the value's text; 0 for null and DBNull.Value.
		/// </summary>
		public static int Length(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return 0;
			}
			return Convert.ToString(value).Length;
		}
	}
}
