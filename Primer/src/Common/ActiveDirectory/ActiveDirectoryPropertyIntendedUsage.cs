namespace Primer.Common.ActiveDirectory
{
	/// <summary>
	/// Whether an Active Directory property is optional or required.
	/// </summary>
	public enum ActiveDirectoryPropertyIntendedUsage
	{
		/// <summary>
		/// Optional is 0, so an unset value reads as Optional.
		/// </summary>
		Optional,
		Required
	}
}
