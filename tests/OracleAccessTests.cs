/*
 * Runs OracleAccess against a PostgreSQL test database and checks each way Primer reaches it:
 * plain queries that fill a named table, stored procedures whose parameters are taken from a
 * DataRow, output parameters read through a subclass, and the wrapping of failures into an
 * exception that names the requested table. One test limits the pool to a single connection to
 * show that a failed call does not keep its connection. GetMenu's SQL is checked without a
 * database, by a subclass that overrides Execute and keeps the query it is given.
 */
using System;
using System.Data;
using System.Linq;
using Primer.Server.DataAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OracleAccess as Primer calls it, on the PostgreSQL server tests/run starts (the port in
    /// PRIMER_PG_PORT) through the ODP.NET stand-in; the data is in OracleAccessTests.sql.
    /// </summary>
    public class OracleAccessTests
    {
        /// <summary>
        /// Built once for all tests; when PRIMER_PG_PORT is unset the port falls back to 54329, so
        /// the string ends in "Port=54329".
        /// </summary>
        private static readonly string connectionString = "Host=127.0.0.1;Username=primer;Database=primer_test;Port="
            + (Environment.GetEnvironmentVariable("PRIMER_PG_PORT") ?? "54329");

        /// <summary>
        /// xUnit makes a new test-class instance for each test, so each test gets its own
        /// OracleAccess.
        /// </summary>
        private readonly OracleAccess access = new OracleAccess();

        [Fact]
        public void QueryFillsTheNamedTable()
        {
            DataSet ds = access.Execute(connectionString, "select code, kind from primer_test.item order by code", "Items");

            DataTable table = ds.Tables["Items"];
            // Column names come from the select list, in its order.
            Assert.Equal(new[] { "code", "kind" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The order by clause fixes the row order this assertion relies on.
            Assert.Equal(new[] { "A1", "A2", "B1" }, table.Rows.Cast<DataRow>().Select(r => (string)r["code"]));
        }

        [Fact]
        public void StoredProcedureTakesItsParametersFromTheRowByName()
        {
            // Columns are added as maxprice then kind; the procedure is expected to match them by
            // column name, so this order does not have to follow the procedure's parameter order.
            DataTable parameters = new DataTable();
            parameters.Columns.Add("maxprice", typeof(decimal));
            parameters.Columns.Add("kind", typeof(string));
            DataRow row = parameters.Rows.Add(5m, "tool");

            DataSet ds = access.GetData(connectionString, "primer_test.items_of_kind", row, "Items");

            // Of the seeded items, only A2 is expected to have kind tool and a price within 5.
            DataRow item = Assert.Single(ds.Tables["Items"].Rows.Cast<DataRow>());
            Assert.Equal("A2", item["code"]);
            Assert.Equal(3.25m, item["price"]);
        }

        [Fact]
        public void BinaryOutputParameterIsReturnedInOutParams()
        {
            DataTable parameters = new DataTable();
            parameters.Columns.Add("code", typeof(string));

            // Output parameters are only reachable through PopulateDataSet, so the call goes
            // through a subclass.
            DataSet ds = new WithOutputParameters().Call(connectionString, "primer_test.code_bytes", parameters.Rows.Add("A1"));

            // The output values land in a table named OutParams, apart from the result table name
            // passed in.
            Assert.Equal(new byte[] { 0x41, 0x31 }, ds.Tables["OutParams"].Rows[0]["bytes"]);
        }

        private class WithOutputParameters : OracleAccess
        {
            public DataSet Call(string connectionString, string storedProcedureName, DataRow parameterDataRow)
            {
                // Passes a fresh DataSet so the returned set holds only this call's tables.
                return PopulateDataSet(new StoredProcedureDbCall(connectionString, storedProcedureName), parameterDataRow, "Result", new DataSet(), true, true);
            }
        }

        [Fact]
        public void BadQueryFailsWithTheTableName()
        {
            // Assert.Throws<Exception> requires the exact type Exception, so a subclass thrown
            // here would fail the test.
            Exception e = Assert.Throws<Exception>(() => access.Execute(connectionString, "select nothing from primer_test.nowhere", "Items"));

            Assert.Equal("Database operation failed For datatable in return with name=Items", e.Message);
            // The driver's own error is kept as the inner exception; the outer message only names
            // the table.
            Assert.NotNull(e.InnerException);
        }

        [Fact]
        public void CallsGiveTheirConnectionBackToThePool()
        {
            // With one pooled connection and a 5 second wait, any call that kept its connection
            // after returning would make the next Execute time out.
            string poolOfOne = connectionString + ";Maximum Pool Size=1;Timeout=5";

            // A failing call comes first, so the two successful calls below also show that the
            // failure path releases the connection.
            Assert.Throws<Exception>(() => access.Execute(poolOfOne, "select nothing from primer_test.nowhere", "Items"));
            access.Execute(poolOfOne, "select code from primer_test.item", "Items");
            DataSet ds = access.Execute(poolOfOne, "select code from primer_test.item", "Items");

            // Three rows, matching the three codes the first test reads.
            Assert.Equal(3, ds.Tables["Items"].Rows.Count);
        }

        [Fact]
        public void UnknownProcedureFailsWhenTheCommandIsCreated()
        {
            DataTable parameters = new DataTable();
            parameters.Columns.Add("kind", typeof(string));

            // A password is added only to check that it does not appear in the error text.
            Exception e = Assert.Throws<Exception>(() => access.Execute(connectionString + ";Password=pw-4711", "primer_test.no_such_proc", parameters.Rows.Add("tool"), "Items"));

            Assert.Equal("Database operation failed For datatable in return with name=Items", e.Message);
            Assert.StartsWith("Database command failed Command could not be created for: [Command Type=StoredProcedureDbCall,", e.InnerException.Message);
            Assert.Contains("primer_test.no_such_proc", e.InnerException.Message);
            Assert.DoesNotContain("pw-4711", e.InnerException.Message);
        }

        /// <summary>
        /// GetMenu's SQL is Oracle's own (CONNECT BY, dual, its packages) and needs Oracle's schema,
        /// so what it sends is read where it goes into Execute.
        /// </summary>
        [Theory]
        [InlineData("O'K", "START WITH formname = 'O''K' CONNECT BY")]
        [InlineData(null, "START WITH formname = '' CONNECT BY")]
        public void GetMenuQuotesTheMenuCodeIntoItsQuery(string menuCode, string expected)
        {
            // SentQuery keeps the query and returns an empty DataSet, so nothing reaches the
            // database; the two cases check that a single quote in the menu code is doubled and
            // that null becomes an empty quoted literal.
            SentQuery sent = new SentQuery();

            // GetMenu is expected to go through the virtual Execute, which SentQuery overrides.
            sent.GetMenu(connectionString, "Menu", menuCode);

            Assert.Contains(expected, sent.Sql);
        }

        private class SentQuery : OracleAccess
        {
            /// <summary>
            /// Holds the last query passed to Execute.
            /// </summary>
            public string Sql;

            public override DataSet Execute(string connectionString, string sqlQuery, string nameOfDataTableInReturn)
            {
                Sql = sqlQuery;
                // An empty DataSet gives GetMenu a result to work with without a database.
                return new DataSet();
            }
        }
    }
}
