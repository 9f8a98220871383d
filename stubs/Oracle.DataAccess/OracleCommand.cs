// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleCommand: a command that hands its work on
// to an Npgsql (PostgreSQL) command. A stored procedure is a PostgreSQL function, named as
// schema.function where Oracle names package.procedure.
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleCommand : IDbCommand
    {
        /// <summary>
        /// The PostgreSQL command that does the work.
        /// </summary>
        internal readonly NpgsqlCommand Inner;

        private OracleConnection connection;

        private readonly OracleParameterCollection parameters;

        public OracleCommand(string commandText)
        {
            Inner = new NpgsqlCommand(commandText);
            parameters = new OracleParameterCollection(Inner.Parameters);
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public int CommandTimeout
        {
            get { return Inner.CommandTimeout; }
            set { Inner.CommandTimeout = value; }
        }

        public CommandType CommandType
        {
            get { return Inner.CommandType; }
            set { Inner.CommandType = value; }
        }

        public IDbConnection Connection
        {
            get { return connection; }
            set
            {
                connection = (OracleConnection)value;
                Inner.Connection = connection == null ? null : connection.Inner;
            }
        }

        /// <summary>
        /// Transactions are Npgsql's own, as OracleConnection.BeginTransaction hands them out.
        /// </summary>
        public IDbTransaction Transaction
        {
            get { return Inner.Transaction; }
            set { Inner.Transaction = (NpgsqlTransaction)value; }
        }

        public OracleParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Through IDbCommand the parameters are seen as the Npgsql parameters they stand for.
        /// </summary>
        IDataParameterCollection IDbCommand.Parameters
        {
            get { return Inner.Parameters; }
        }

        public UpdateRowSource UpdatedRowSource
        {
            get { return Inner.UpdatedRowSource; }
            set { Inner.UpdatedRowSource = value; }
        }

        public void Cancel()
        {
            Inner.Cancel();
        }

        public IDbDataParameter CreateParameter()
        {
            return Inner.CreateParameter();
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader()
        {
            return Inner.ExecuteReader();
        }

        /// <summary>
        /// Read without SequentialAccess, which data adapters ask for: Npgsql reads a function's
        /// first row for its output parameters, and could not read that row again in sequence.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Inner.ExecuteReader(behavior & ~CommandBehavior.SequentialAccess);
        }

        public object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }

        public void Prepare()
        {
            Inner.Prepare();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
