// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleDataAdapter: ADO.NET's own DbDataAdapter
// filling from an OracleCommand, which reads through Npgsql (PostgreSQL).
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            ((IDbDataAdapter)this).SelectCommand = selectCommand;
        }
    }
}
