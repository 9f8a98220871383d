namespace Primer.Common.ActiveDirectory
{
	/// <summary>
	/// One attribute value to write to a directory entry. An attribute with several values is
	/// given as several properties with the same name.
	/// </summary>
	public class ActiveDirectoryProperty
	{
		/// <summary>
		/// LDAP display name of the attribute, e.g. "givenName".
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The value as text; with ContentType LoadFromFilePath it is the path of a file whose
		/// bytes are stored.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// How Value is to be read.
		/// </summary>
		public ActiveDirectoryPropertyTypeEnum ContentType { get; set; }
	}
}
