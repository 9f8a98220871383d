namespace Primer.Common.ActiveDirectory
{
	/// <summary>
	/// Parts of an Active Directory path.
	/// </summary>
	public enum PathPartEnum
	{
		/// <summary>
		/// Numbered from 0 in this order; CN is the default value.
		/// </summary>
		CN,
		OU,
		DC
	}
}
