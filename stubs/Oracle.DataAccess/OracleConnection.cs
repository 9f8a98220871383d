// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleConnection: a connection that hands its
// work on to an Npgsql (PostgreSQL) connection. The connection string goes to Npgsql unchanged,
// so it is written in Npgsql's form (Host, Port, Username, Database, ...).
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleConnection : IDbConnection
    {
        /// <summary>
        /// The PostgreSQL connection that does the work.
        /// </summary>
        internal readonly NpgsqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            Inner = new NpgsqlConnection(connectionString);
        }

        public string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }

        public int ConnectionTimeout
        {
            get { return Inner.ConnectionTimeout; }
        }

        public string Database
        {
            get { return Inner.Database; }
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public IDbTransaction BeginTransaction()
        {
            return Inner.BeginTransaction();
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return Inner.BeginTransaction(il);
        }

        public void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public IDbCommand CreateCommand()
        {
            return new OracleCommand(null) { Connection = this };
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
