namespace Primer.Common
{
	/// <summary>
	/// Summary description for FormClosingReasonEnum.
	/// </summary>
	public enum FormClosingReasonEnum
	{
		/// <summary>
		/// Unknown is last, so the default value 0 means ClosingByCode, not Unknown.
		/// </summary>
		ClosingByCode,
		ClosingByGUIClick,
		ClosingBySystem,
		Unknown
	}
}
