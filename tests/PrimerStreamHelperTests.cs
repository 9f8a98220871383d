/*
 * Checks that saving a stream to a file writes from the stream's current position to its end and
 * replaces the file's whole content, even when the old content is longer.
 */
using System.IO;
using System.Text;
using Primer.Common;
using Xunit;

namespace Tests
{
    public class PrimerStreamHelperTests
    {
        [Fact]
        public void StreamIsSavedFromItsPositionOverTheFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "old content, longer than the new");
                MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes("skip:saved"));
                // Position 5 skips the five-byte prefix and leaves the five bytes that should
                // reach the file.
                stream.Position = 5;

                StreamHelper.SaveFileToStream(path, stream);

                // Only the five new characters remain, so the longer old content was truncated
                // rather than partly overwritten.
                Assert.Equal("saved", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
