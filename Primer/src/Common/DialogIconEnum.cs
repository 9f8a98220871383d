using System;


namespace Primer.Common
{
	/// <summary>
	/// Summary description for DialogIconEnum.
	/// </summary>
	public enum DialogIconEnum
	{
		/// <summary>
		/// Members have no explicit values, so they number from 0 in declaration order. Reordering
		/// changes any stored or cast value.
		/// </summary>
		Warning,
		Query,
		Information,
		Exception,
		/// <summary>
		/// Used to hide icon. MessageBox.Show overload does not accept MessageBoxIcon.None as value for icon param.
		/// </summary>
		None
    }
}
