// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleCommandBuilder: derives a stored
// procedure's parameters through Npgsql, which reads the PostgreSQL function's arguments.
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public static class OracleCommandBuilder
    {
        /// <summary>
        /// The command must be a stored-procedure command on an open connection.
        /// </summary>
        public static void DeriveParameters(OracleCommand command)
        {
            NpgsqlCommandBuilder.DeriveParameters(command.Inner);
            command.Parameters.Reload();
        }
    }
}
