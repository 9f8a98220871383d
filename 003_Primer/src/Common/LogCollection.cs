using Primer.Common.Collections;

namespace Primer.Common
{
	/// <summary>
	/// The log files (ILog2File) written to, by FileName. Enumerates in key order.
	/// </summary>
	public class LogCollection : CollectionBase
	{
		/// <summary>
		/// Adds the item under its FileName; a FileName already there throws.
		/// </summary>
		public void Add(ILog2File item)
		{
			this.sortedList.Add(item.FileName, item);
		}

		/// <summary>
		/// The item of the FileName, or null.
		/// </summary>
		public ILog2File this[string key]
		{
			get { return (ILog2File)this.sortedList[key]; }
		}
	}
}
