// Stand-in for ODP.NET's Oracle.DataAccess.Client.OracleParameter and OracleParameterCollection:
// each parameter hands its work on to an Npgsql (PostgreSQL) parameter, with the Oracle type
// mapped to the PostgreSQL type.
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleParameter
    {
        /// <summary>
        /// The PostgreSQL parameter that does the work.
        /// </summary>
        internal readonly NpgsqlParameter Inner;

        public OracleParameter(string parameterName, OracleDbType oracleDbType, int size, ParameterDirection direction)
        {
            Inner = new NpgsqlParameter(parameterName, ToNpgsqlDbType(oracleDbType), size);
            Inner.Direction = direction;
        }

        internal OracleParameter(NpgsqlParameter inner)
        {
            Inner = inner;
        }

        public string ParameterName
        {
            get { return Inner.ParameterName; }
        }

        public ParameterDirection Direction
        {
            get { return Inner.Direction; }
            set { Inner.Direction = value; }
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }

        /// <summary>
        /// The Oracle type of the PostgreSQL type; one that has none reads as Varchar2, ODP.NET's
        /// default type.
        /// </summary>
        public OracleDbType OracleDbType
        {
            get
            {
                switch (Inner.NpgsqlDbType)
                {
                    case NpgsqlDbType.Char: return OracleDbType.Char;
                    case NpgsqlDbType.Date: return OracleDbType.Date;
                    case NpgsqlDbType.Numeric: return OracleDbType.Decimal;
                    case NpgsqlDbType.Double: return OracleDbType.Double;
                    case NpgsqlDbType.Smallint: return OracleDbType.Int16;
                    case NpgsqlDbType.Integer: return OracleDbType.Int32;
                    case NpgsqlDbType.Bigint: return OracleDbType.Int64;
                    case NpgsqlDbType.Interval: return OracleDbType.IntervalDS;
                    case NpgsqlDbType.Refcursor: return OracleDbType.RefCursor;
                    case NpgsqlDbType.Real: return OracleDbType.Single;
                    case NpgsqlDbType.Timestamp: return OracleDbType.TimeStamp;
                    default: return OracleDbType.Varchar2;
                }
            }
        }

        /// <summary>
        /// The PostgreSQL type of an Oracle type. PostgreSQL has no one-byte number, so Byte is a
        /// smallint; Long, Oracle's long character data, is text.
        /// </summary>
        private static NpgsqlDbType ToNpgsqlDbType(OracleDbType type)
        {
            switch (type)
            {
                case OracleDbType.Byte: return NpgsqlDbType.Smallint;
                case OracleDbType.Char: return NpgsqlDbType.Char;
                case OracleDbType.Date: return NpgsqlDbType.Date;
                case OracleDbType.Decimal: return NpgsqlDbType.Numeric;
                case OracleDbType.Double: return NpgsqlDbType.Double;
                case OracleDbType.Int16: return NpgsqlDbType.Smallint;
                case OracleDbType.Int32: return NpgsqlDbType.Integer;
                case OracleDbType.Int64: return NpgsqlDbType.Bigint;
                case OracleDbType.IntervalDS: return NpgsqlDbType.Interval;
                case OracleDbType.Long: return NpgsqlDbType.Text;
                case OracleDbType.RefCursor: return NpgsqlDbType.Refcursor;
                case OracleDbType.Single: return NpgsqlDbType.Real;
                case OracleDbType.TimeStamp: return NpgsqlDbType.Timestamp;
                default: return NpgsqlDbType.Varchar;
            }
        }
    }

    /// <summary>
    /// A command's parameters, kept in step with the Npgsql command's own.
    /// </summary>
    public sealed class OracleParameterCollection
    {
        private readonly NpgsqlParameterCollection inner;

        private readonly List<OracleParameter> items = new List<OracleParameter>();

        internal OracleParameterCollection(NpgsqlParameterCollection inner)
        {
            this.inner = inner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public OracleParameter this[int index]
        {
            get { return items[index]; }
        }

        public OracleParameter this[string parameterName]
        {
            get { return items[inner.IndexOf(parameterName)]; }
        }

        public OracleParameter Add(OracleParameter parameter)
        {
            inner.Add(parameter.Inner);
            items.Add(parameter);
            return parameter;
        }

        public OracleParameter Add(string parameterName, OracleDbType oracleDbType)
        {
            return Add(new OracleParameter(parameterName, oracleDbType, 0, ParameterDirection.Input));
        }

        /// <summary>
        /// Takes the Npgsql command's parameters as they are now, after Npgsql derived them.
        /// </summary>
        internal void Reload()
        {
            items.Clear();
            foreach (NpgsqlParameter parameter in inner)
            {
                items.Add(new OracleParameter(parameter));
            }
        }
    }
}
