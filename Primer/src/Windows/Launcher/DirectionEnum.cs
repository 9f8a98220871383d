namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Defines the direction to be used with PageController.
	/// Add(Control uc, string title, PageController.DirectionEnum direction) 
	/// </summary>
	public enum DirectionEnum
	{
		/// <summary>
		/// Vertical is 0 and is therefore the default when no direction is given.
		/// </summary>
		Vertical,
		Horizontal
	}
}
