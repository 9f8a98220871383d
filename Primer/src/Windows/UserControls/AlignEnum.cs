namespace Primer.Windows.UserControls
{
	/// <summary>
	/// Specifies a direction for a pair of user controls.
	/// </summary>
	public enum AlignEnum
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a named direction.
		/// </summary>
		Vertical = 1,  
		Horizontal = 2  
	}
}
