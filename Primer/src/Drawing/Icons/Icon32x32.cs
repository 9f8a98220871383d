using System.Drawing;
using System.IO;
using System.Reflection;

namespace Primer.Drawing.Icons {
	/// <summary>
   /// This static class wraps all the icons stored in the Primer.Drawing.Icons.x32 
   /// folder of this assembly. This means you don't have to use the '.' notation as 
   /// trailing dot in the GetEmbeddedIcon method which is an extended version of the 
   /// one in the AssemblyInfoMethods class in Primer.Common namespace.
   /// 
   /// The folder for all these embedded icons is Primer.Drawing.Icons.x32
   /// </summary>
	public static class Icon32x32 {
		/// <summary>
		/// Prefix for the 32x32 folder, ending with a dot for the same reason as in Icon16x16. Here
		/// it is a const and cannot be reassigned.
		/// </summary>
		private const string ICONPATH = "Primer.Drawing.Icons.x32.";
		private static Icon GetEmbeddedIcon(string fileName) {
			// An unknown file name makes the stream null, and the Icon constructor then fails
			// instead of returning null.
			using (Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ICONPATH + fileName)) {
				return new Icon(iconStream);
			}
		}

		public static Icon Network { get { return GetEmbeddedIcon("network32x32.ico"               ); } }
	}
}
