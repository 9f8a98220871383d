/*
 * Copies a stream, from its current position onward, into a file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Primer.Common
{
    public static class StreamHelper
    {
        public static void SaveFileToStream(string path, Stream stream)
        {
            // FileMode.Create replaces any existing file at the path.
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(fileStream);
            }
        }
    }
}
