namespace Primer.Common.XML
{
	/// <summary>
	/// Error codes for XML handling.
	/// </summary>
	public enum XmlErrorEnum
	{
		/// <summary>
		/// Codes are fixed explicitly, so they stay stable when members are added or reordered.
		/// </summary>
		XMLValidationFailed = 11000,
		XMLFileDoesNotExists = 11001,
		XSDFileDoesNotExists = 11002,
		XPathFailed = 11003
	}
}
