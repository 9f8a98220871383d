using Primer.Common.Collections;

namespace Primer.Common
{
	/// <summary>
	/// The database entries of a system, by DatabaseID. Enumerates in key order.
	/// </summary>
	public class DataBaseEntryCollection : CollectionBase
	{
		/// <summary>
		/// Adds the item under its DatabaseID; a DatabaseID already there throws.
		/// </summary>
		public void Add(DataBaseEntry item)
		{
			this.sortedList.Add(item.DatabaseID, item);
		}
	}
}
