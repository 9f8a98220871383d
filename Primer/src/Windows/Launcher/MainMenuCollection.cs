using System.Collections;
using Crownwood.Magic.Menus;

namespace Primer.Windows.Launcher
{

    #region MainMenuCollection Code Behind

	/// <summary>
	/// MainMenuCollection Class acts as a strongly typed collection of <see cref="LauncherMenuItem"/> objects
	/// </summary>
	internal sealed class MainMenuCollection : CollectionBase
	{
		/// <summary>
		/// MainMenuCollection constructor
		/// </summary>
		public MainMenuCollection()
		{}

		/// <summary>
		/// Add method to add a <see cref="LauncherMenuItem"/> to the collection
		/// </summary>
		public int Add (LauncherMenuItem menuItem)
		{
			// Duplicates are not rejected; the return value is the new entry's index.
			return List.Add(menuItem);
		}

		/// <summary>
		/// Remove method to remove a <see cref="LauncherMenuItem"/> from the collection
		/// </summary>
		public void Remove (LauncherMenuItem menuItem)
		{
			// Removes only the first equal entry and does nothing if the item is absent.
			List.Remove(menuItem);
		}

		/// <summary>
		/// Returns the <see cref="LauncherMenuItem"/> associated to a specific <see cref="IMenuItem"/>
		/// </summary>
		public LauncherMenuItem Item (IMenuItem menuItem)
		{
			// Lookups are a linear scan in insertion order, so the first matching entry wins if
			// two share the same menu item. Matching uses reference equality on the interface,
			// never Equals.
			foreach (LauncherMenuItem item in List)
				if (menuItem == item.MenuItem())
					return item;
			// Returns null when nothing matches, including on an empty collection; callers must
			// check before use.
			return null;
		}

		/// <summary>
		/// Returns the <see cref="LauncherMenuItem"/> associated to a specific <see cref="MenuCommand"/>
		/// </summary>
		internal LauncherMenuItem Item (MenuCommand menuCommand)
		{
			// MenuCommand is compared by reference through the == operator, so only the exact
			// command instance matches.
			foreach (LauncherMenuItem item in List)
				if (menuCommand == item.MenuCommand())
					return item;
			return null;
		}

		/// <summary>
		/// Returns the <see cref="MenuCommand"/> associated to a specific <see cref="IMenuItem"/>
		/// </summary>
		internal MenuCommand MenuCommand (IMenuItem menuItem)
		{
			foreach (LauncherMenuItem item in List)
				if (menuItem == item.MenuItem())
					return item.MenuCommand();
			return null;
		}

		/// <summary>
		/// Returns the <see cref="IMenuItem"/> associated to a specific <see cref="MenuCommand"/>
		/// </summary>
		internal IMenuItem FWMenuItem (MenuCommand menuCommand)
		{
			foreach (LauncherMenuItem item in List)
				if (menuCommand == item.MenuCommand())
					return item.MenuItem();
			return null;
		}
	}

	#endregion MainMenuCollection Code Behind
}
