namespace Primer.Exceptions
{
	/// <summary>
	/// General error codes.
	/// </summary>
	public enum ErrorEnum
	{
		/// <summary>
		/// Codes are assigned explicitly and are not consecutive, so do not derive one code from
		/// another.
		/// </summary>
		IndexOutOfBounds = 10100,
		ImpersonationFailed = 10101,
		BadValue = 11003,
		SystemIDMissing = 11105
	}
}
