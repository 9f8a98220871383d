using Primer.Common.Collections;

namespace Primer.Common
{
	/// <summary>
	/// Properties (IProperty) of a launcher or a user, as ILauncher and IUser hand them out.
	/// Enumerates in key order.
	/// </summary>
	public class PropertyCollection : CollectionBase
	{
	}
}
