/*
 * Checks the Primer.Common.Data DataSet and DataTable helpers on small tables with an int Id and a
 * string Name, built with or without Id as primary key. The tests cover comparing rows and tables,
 * comparing keys, copying keys, rows and single rows, and counting, checking and describing data.
 */
using Primer.Common.Data;
using Xunit;
using SD = System.Data;

namespace Tests
{
    /// <summary>
    /// The DataSet and DataTable helpers of Primer.Common.Data.
    /// </summary>
    public class PrimerDataTests
    {
        private static SD.DataTable Table(bool withKey, params object[][] rows)
        {
            SD.DataTable table = new SD.DataTable("T");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            // The key is set before the rows are added, so duplicate Ids would throw here.
            if (withKey) table.PrimaryKey = new[] { table.Columns["Id"] };
            foreach (object[] row in rows) table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void RowsAndTablesCompareByValueAndPosition()
        {
            SD.DataTable a = Table(false, new object[] { 1, "x" }, new object[] { 2, "y" });
            SD.DataTable b = Table(false, new object[] { 1, "x" }, new object[] { 2, "y" });
            SD.DataTable swapped = Table(false, new object[] { 2, "y" }, new object[] { 1, "x" });

            Assert.True(DataSet.IsEqual(a, b));
            // The same rows in swapped order compare unequal, so tables are compared row by row by
            // position.
            Assert.False(DataSet.IsEqual(a, swapped));
            // Two null rows compare unequal.
            Assert.False(DataSet.IsEqual((SD.DataRow)null, (SD.DataRow)null));
        }

        [Fact]
        public void KeysCompareByTheirTextAndNeedAKey()
        {
            SD.DataTable keyed = Table(true, new object[] { 5, "x" });
            SD.DataTable other = Table(true, new object[] { 5, "different" });

            // Only the keys are compared, so rows whose Names differ are equal, while a row of an
            // unkeyed table gives false.
            Assert.True(DataSet.IsPKEqual(keyed.Rows[0], other.Rows[0]));
            Assert.False(DataSet.IsPKEqual(Table(false, new object[] { 5, "x" }).Rows[0], other.Rows[0]));
        }

        [Fact]
        public void RowsAndKeysAreCopied()
        {
            SD.DataTable source = Table(true, new object[] { 1, "x" });
            SD.DataTable destination = Table(false);

            // The key is copied before the rows; the destination had none, and afterwards its key
            // is Id and its contents equal the source.
            DataSet.CopyPrimaryKeys(source, destination);
            DataSet.AddRows(source, destination);
            SD.DataRow copy = DataSet.CopyDataRow(source.Rows[0]);

            Assert.Equal("Id", destination.PrimaryKey[0].ColumnName);
            Assert.True(DataSet.IsEqual(source, destination));
            // The copy belongs to no table yet, but holds the same values.
            Assert.Equal(SD.DataRowState.Detached, copy.RowState);
            Assert.True(DataSet.IsEqual(source.Rows[0], copy));
        }

        [Fact]
        public void DataIsCountedAndChecked()
        {
            SD.DataSet ds = new SD.DataSet();
            ds.Tables.Add(Table(false));
            Assert.False(DataSet.HasData(ds));
            Assert.False(Primer.Common.Data.DataTable.HasData(ds.Tables[0]));
            Assert.Equal(0, Primer.Common.Data.DataTable.CountRows(ds.Tables[0]));

            // PopulateDataRow with 7 puts 7 in the added row's Id.
            DataSet.PopulateDataRow(ds.Tables[0].Rows.Add(0, "a"), 7);
            Assert.True(DataSet.HasData(ds));
            Assert.Equal(1, Primer.Common.Data.DataTable.CountRows(ds.Tables[0]));
            Assert.Equal(7, ds.Tables[0].Rows[0]["Id"]);
            Assert.True(DataSet.Contains(ds, "T"));
            // Table names match case-sensitively.
            Assert.False(DataSet.Contains(ds, "t"));
            string info = DataSet.DataRowInfo(ds.Tables[0].Rows[0]);
            Assert.Contains("ColumnName = Name", info);
            Assert.Contains("Value = a", info);
        }
    }
}
