// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleDbType: the Oracle column types
// that OracleAccess maps .NET types to.
namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        Byte,
        Char,
        Date,
        Decimal,
        Double,
        Int16,
        Int32,
        Int64,
        IntervalDS,
        Long,
        RefCursor,
        Single,
        TimeStamp,
        Varchar2
    }
}
