using System.Data;

namespace Primer.Common.Data
{
    /// <summary>
    /// Summary description for DataTable.
    /// </summary>
    public class DataTable
    {
        /// <summary>
        /// Same rule as DataSet.HasData for a table: true only for a non-null table with at least
        /// one row.
        /// </summary>
        public static bool HasData(System.Data.DataTable dt)
        {
            if (dt != null)
            {
                if (dt.Rows.Count > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Determine the number of rows the specified datatable holds.
        /// -1 is returned  if the input datatable points to a null reference.
        /// </summary>
        /// <param name="dt">Datatable that will be determine number of rows for.</param>
        /// <returns>Number of rows in input parameter datatable, -1 if null reference.</returns>
        public static int CountRows(System.Data.DataTable dt)
        {
            // The -1 result lets callers tell a null table from an empty one, which returns 0.
            if (dt != null)
            {
                return dt.Rows.Count;
            }
            else return -1;
        }
    }
}
