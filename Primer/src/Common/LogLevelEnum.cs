namespace Primer.Common
{
	/// <summary>
	/// Severity level of a log entry.
	/// </summary>
	public enum LogLevelEnum
	{
		/// <summary>
		/// Ordered from least to most severe, numbered 0 to 3, so levels can be compared
		/// numerically.
		/// </summary>
		Debug,
		Info,
		Warning,
		Error
	}
}
