using System;

namespace Primer.Common.ActiveDirectory
{
	/// <summary>
	/// How the value of an Active Directory property is provided.
	/// </summary>
	public enum ActiveDirectoryPropertyTypeEnum
	{
		/// <summary>
		/// Numbered from 0 in this order, so reordering changes stored or cast values.
		/// </summary>
		String,
		RAW,
		LoadFromByteArray,
		LoadFromFilePath
	}
}
