using Primer.Common.Collections;

namespace Primer.Common
{
	/// <summary>
	/// The log files (ILog2File) written to, as ILauncher hands them out. Enumerates in key order.
	/// </summary>
	public class LogCollection : CollectionBase
	{
	}
}
