/*
 * Parses fixed-width text lines into lists of named fields, using an XML field mapping written to
 * a temp file. Each test writes its own input file, and Dispose deletes both files afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Primer.Common.FlatFileParser;
using Xunit;

namespace Tests
{
    public class PrimerFlatFileParserTests : IDisposable
    {
        private readonly string input = Path.GetTempFileName();
        private readonly string mapping = Path.GetTempFileName();

        public PrimerFlatFileParserTests()
        {
            // Name starts at 4 and runs 5 characters; ClockNumber starts at 0 and runs 4. Every
            // row lists its fields in this order, not in line order.
            File.WriteAllText(mapping, "<Record><Field Name=\"Name\" Length=\"5\" Start=\"4\"/><Field Name=\"ClockNumber\" Length=\"4\" Start=\"0\"/></Record>");
        }

        public void Dispose()
        {
            File.Delete(input);
            File.Delete(mapping);
        }

        [Fact]
        public void EachLineBecomesItsFieldsInMappingOrder()
        {
            File.WriteAllText(input, "0001Alice\n0002Bob  x\n");

            List<List<Field>> rows = HelperClass.ParseFile(input, mapping);

            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "Name", "ClockNumber" }, rows[0].ConvertAll(f => f.Name));
            Assert.Equal(new[] { "Alice", "0001" }, rows[0].ConvertAll(f => f.Value));
            // In "0002Bob  x", Name is characters 4 to 8, "Bob  ", with its spaces kept, and the x
            // at index 9 is ignored.
            Assert.Equal(new[] { "Bob  ", "0002" }, rows[1].ConvertAll(f => f.Value));
        }

        [Fact]
        public void ShortLineThrows()
        {
            File.WriteAllText(input, "0001Al\n");
            // "0001Al" is only 6 characters long, but Name reaches index 8, so the parse throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => HelperClass.ParseFile(input, mapping));
        }
    }
}
