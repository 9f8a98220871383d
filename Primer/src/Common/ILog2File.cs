namespace Primer.Common
{
	/// <summary>
	/// Settings for logging to a file.
	/// </summary>
	public interface ILog2File
	{
		/// <summary>
		/// Name of the file to write log entries to.
		/// </summary>
		string FileName
		{
			get;
			set;
		}

		/// <summary>
		/// Whether logging to FileName takes place.
		/// </summary>
		bool Enabled
		{
			get;
			set;
		}
	}
}
