namespace Primer.Common.ActiveDirectory
{
	/// <summary>
	/// Selects which schema properties are used.
	/// </summary>
	public enum SCHEMA_PROPERTIES_ENUM
	{
		/// <summary>
		/// None is 0, so an unassigned value selects no schema properties.
		/// </summary>
		None,
		All,
		Mandatory,
		Optional
	}
}
