using System;

namespace Primer.Common
{
	/// <summary>
	/// Facts about the running process.
	/// </summary>
	public static class Process
	{
		/// <summary>
		/// Folder of the program that started the process, ending with a directory separator, so
		/// that a bare file name can be appended to it.
		/// </summary>
		public static string EntryPath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}
}
