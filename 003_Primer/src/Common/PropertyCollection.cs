using Primer.Common.Collections;

namespace Primer.Common
{
	/// <summary>
	/// Properties (IProperty) by Name. Enumerates in key order.
	/// </summary>
	public class PropertyCollection : CollectionBase
	{
		/// <summary>
		/// Adds the item under its Name; a Name already there throws.
		/// </summary>
		public void Add(Primer.Windows.Launcher.IProperty item)
		{
			this.sortedList.Add(item.Name, item);
		}

		/// <summary>
		/// The item of the Name, or null.
		/// </summary>
		public Primer.Windows.Launcher.IProperty this[string key]
		{
			get { return (Primer.Windows.Launcher.IProperty)this.sortedList[key]; }
		}
	}
}
