/*
 * Static helpers over ADO.NET data: they end edits, dump a row's schema and values as text, test
 * for tables and rows, copy keys and rows, compare contents and write value lists into rows. Most
 * DataSet and DataTable overloads loop over their tables or rows and pass each one to the narrower
 * overload, down to the DataRow version that does the work. The class shares its name with
 * System.Data.DataSet, so every parameter type is written fully qualified, and calls of the form
 * DataSet.X reach these static methods.
 */
using System;
using System.Data;

namespace Primer.Common.Data
{
    /// <summary>
    /// Concrete DataSet related functions.
    /// </summary>
    public class DataSet
    {
        /// <summary>
        /// Ends edits on every row of every table through the table overload; a null set does
        /// nothing.
        /// </summary>
        public static void EndEdit(System.Data.DataSet ds)
        {
            if (ds != null)
            {
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataSet.EndEdit(ds.Tables[i]);
                }
            }
        }

        public static void EndEdit(System.Data.DataTable dt)
        {
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataSet.EndEdit(dt.Rows[i]);
                }
            }
        }

        public static void EndEdit(System.Data.DataRow dr)
        {
            if (dr != null)
            {
                dr.EndEdit();
            }
        }

        /// <summary>
        /// Returns a header followed by one line per column with its name, type, nullability, max
        /// length, read-only flag and value. Any error while reading is caught and its text
        /// appended, so a dump of a broken row still returns.
        /// </summary>
        public static string DataRowInfo(System.Data.DataRow dr)
        {
            string sInfo = string.Empty;
            string parameterInfo = string.Empty;

            try
            {
                if (dr != null)
                {
                    // Columns are numbered from one: the first of three columns starts its line
                    // with "Column (1/3)".
                    for (int i = 0; i < dr.Table.Columns.Count; i++)
                    {
                        //colum and datatype
                        sInfo += Environment.NewLine + "Column (" + Convert.ToString(i + 1) + "/" + dr.Table.Columns.Count.ToString() + ")";
                        sInfo += ", ColumnName = " + dr.Table.Columns[i].ColumnName;
                        sInfo += ", DataType = " + dr.Table.Columns[i].DataType.ToString();
                        //nullable
                        sInfo += ", AllowDBNull = " + dr.Table.Columns[i].AllowDBNull.ToString();
                        //length
                        sInfo += ", MaxLength = " + dr.Table.Columns[i].MaxLength.ToString();
                        //readonly
                        sInfo += ", ReadOnly = " + dr.Table.Columns[i].ReadOnly.ToString();

                        // A Deleted row has no current values, so its value is read from the
                        // Original version in the else branch. A Detached row gets a fixed note
                        // instead of a value.
                        if (dr.RowState != DataRowState.Deleted)
                        {
                            switch (dr.RowState)
                            {
                                case DataRowState.Detached:
                                    sInfo += ", Value = No original data available since the datarow is detached";
                                    break;
                                default:
                                    sInfo += ", Value = " + Strings.Value2String(dr[i]);
                                    break;
                            }
                        }
                        else
                        {
                            // If the Original version can't be read, the exception text is written
                            // as the value and the loop goes on with the next column.
                            try
                            {
                                sInfo += ", Value = " + Strings.Value2String(dr[i, DataRowVersion.Original]);
                            }
                            catch (Exception excepCancelledDelete)
                            {
                                sInfo += ", Value = FAILED TO READ: " + excepCancelledDelete.ToString();
                            }
                        }
                    }

                    // Built after the column loop, but returned in front of it.
                    parameterInfo += @"Parameters Data Information:" + Environment.NewLine +
                        "RowState = " + dr.RowState.ToString() + ", DataRow Column Count = " + dr.Table.Columns.Count.ToString();
                    if (dr.Table != null)
                    {
                        parameterInfo += string.Format(", TableName={0}, DataRow Count = {1}", dr.Table.TableName,
                            dr.Table.Rows.Count.ToString());
                        if (dr.Table.DataSet != null)
                        {
                            parameterInfo += string.Format(", DataSetName={0}, DataTable Count = {1}", dr.Table.DataSet.DataSetName,
                                Convert.ToString(dr.Table.DataSet.Tables.Count));
                        }
                    }
                }
                else
                {
                    sInfo += "Datarow information is not available since the datarow is assigned a null value.";
                }
            }
            catch (Exception exception)
            {
                sInfo += "An error occured while dumping information about the datarow." + Environment.NewLine +
                    exception.ToString();
            }

            return parameterInfo + sInfo;
        }

        /// <summary>
        /// Matches names with ==, so the test is exact and case-sensitive; a null set or a set
        /// without tables gives false.
        /// </summary>
        public static bool Contains(System.Data.DataSet dataSet, string dataTableName)
        {
            if (dataSet != null && dataSet.Tables.Count > 0)
            {
                foreach (System.Data.DataTable dataTable in dataSet.Tables)
                {
                    if (dataTableName == dataTable.TableName) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tables are paired by index, not by name: the key of source table i is applied to
        /// destination table i.
        /// </summary>
        public static void CopyPrimaryKeys(System.Data.DataSet source, System.Data.DataSet destination)
        {
            if (source != null && destination != null)
            {
                if (source.Tables.Count > 0 && destination.Tables.Count > 0)
                {
                    for (int i = 0; i < source.Tables.Count; i++)
                    {
                        CopyPrimaryKeys(source.Tables[i], destination.Tables[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps an existing destination key and only fills in a missing one, finding each key
        /// column by name in the destination. For example, a source key of (Id, Code) becomes the
        /// destination's own Id and Code columns.
        /// </summary>
        public static void CopyPrimaryKeys(System.Data.DataTable source, System.Data.DataTable destination)
        {
            if (source != null && destination != null)
            {
                if (destination.PrimaryKey.Length == 0)
                {
                    System.Data.DataColumn[] dataColumns = new System.Data.DataColumn[source.PrimaryKey.Length];

                    for (int i = 0; i < source.PrimaryKey.Length; i++)
                    {
                        dataColumns[i] = destination.Columns[source.PrimaryKey[i].ColumnName];
                    }

                    destination.PrimaryKey = dataColumns;
                }
            }
        }

        /// <summary>
        /// ImportRow brings each row in with its values and row state, matching columns by name.
        /// </summary>
        public static void AddRows(System.Data.DataTable source, System.Data.DataTable destination)
        {
            for (int i = 0; i < source.Rows.Count; i++)
            {
                AddRows(source.Rows[i], destination);
            }
        }

        public static void AddRows(System.Data.DataRow sourceDataRow, System.Data.DataTable dataTable)
        {
            dataTable.ImportRow(sourceDataRow);
        }

        /// <summary>
        /// True as soon as one table has a row; a set whose tables are all empty gives false.
        /// </summary>
        public static bool HasData(System.Data.DataSet dataSet)
        {
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    for (int i = 0; i < dataSet.Tables.Count; i++)
                    {
                        if (DataSet.HasData(dataSet.Tables[i]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static bool HasData(System.Data.DataTable dataTable)
        {
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The new row comes from the source row's table, so it shares its schema. It is returned
        /// detached, not added to any table, and its values are copied by column index.
        /// </summary>
        public static System.Data.DataRow CopyDataRow(System.Data.DataRow sourceDataRow)
        {
            System.Data.DataRow newDataRow = null;
            if (sourceDataRow != null)
            {
                newDataRow = sourceDataRow.Table.NewRow();

                for (int i = 0; i < sourceDataRow.Table.Columns.Count; i++)
                {
                    newDataRow[i] = sourceDataRow[i];
                }
            }
            return newDataRow;
        }

        /// <summary>
        /// Writes a value for each source column whose name also exists in the destination table;
        /// with a null source the destination is returned untouched.
        /// </summary>
        public static System.Data.DataRow CopyDataRow(System.Data.DataRow sourceDataRow, System.Data.DataRow destinationDataRow)
        {
            if (sourceDataRow != null)
            {
                for (int i = 0; i < sourceDataRow.Table.Columns.Count; i++)
                {
                    if (destinationDataRow.Table.Columns[sourceDataRow.Table.Columns[i].ColumnName] != null)
                    {
                        destinationDataRow[i] = sourceDataRow[i];
                    }
                }
            }
            return destinationDataRow;
        }

        /// <summary>
        /// The same reference, two nulls included, counts as equal; otherwise tables are compared
        /// pairwise by index over the first set's tables.
        /// </summary>
        public static bool IsEqual(System.Data.DataSet ds1, System.Data.DataSet ds2)
        {
            if (object.ReferenceEquals(ds1, ds2)) return true; //references to the same location on the heap, i.e. the same object

            for (int i = 0; i < ds1.Tables.Count; i++)
            {
                if (!DataSet.IsEqual(ds1.Tables[i], ds2.Tables[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Once the counts match, rows are compared pairwise in order, so equal rows in another
        /// order make the tables unequal.
        /// </summary>
        public static bool IsEqual(System.Data.DataTable dt1, System.Data.DataTable dt2)
        {
            if (object.ReferenceEquals(dt1, dt2)) return true;

            if (dt1.Rows.Count != dt2.Rows.Count)
            {
                return false;
            }

            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                if (!DataSet.IsEqual(dt1.Rows[i], dt2.Rows[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Equal means the same column names in the same order and equal values. A null row is
        /// unequal to everything, another null included.
        /// </summary>
        public static bool IsEqual(System.Data.DataRow dr1, System.Data.DataRow dr2)
        {
            if (dr1 == null || dr2 == null) return false;

            if (object.ReferenceEquals(dr1, dr2)) return true;

            if (dr1.Table.Columns.Count != dr2.Table.Columns.Count)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < dr1.Table.Columns.Count; i++)
                {
                    if (dr1.Table.Columns[i].ColumnName != dr2.Table.Columns[i].ColumnName)
                    {
                        return false;
                    }
                    // Equals is type-sensitive: Int32 5 and Int64 5 differ, while two DBNull
                    // values are equal.
                    if (!dr1[i].Equals(dr2[i]))    //Considering that DBNull can be return value
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Key columns are matched by position and name, and values are compared as strings. So an
        /// Int32 5 and a string "5" match, and DBNull equals an empty string. A table without a key
        /// gives false.
        /// </summary>
        public static bool IsPKEqual(System.Data.DataRow dr1, System.Data.DataRow dr2)
        {
            if (dr1.Table.PrimaryKey.Length == 0) return false;
            if (dr1.Table.PrimaryKey.Length != dr2.Table.PrimaryKey.Length) return false;

            for (int i = 0; i < dr1.Table.PrimaryKey.Length; i++)
            {
                if (dr1.Table.PrimaryKey[i].ColumnName != dr2.Table.PrimaryKey[i].ColumnName)
                {
                    return false;
                }
                if (Convert.ToString(dr1[dr1.Table.PrimaryKey[i].ColumnName]) != Convert.ToString(dr2[dr2.Table.PrimaryKey[i].ColumnName]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes into the first row of the first table; nothing happens when that table has no
        /// rows.
        /// </summary>
        public static void PopulateDataRow(System.Data.DataSet ds, params object[] parameterData)
        {
            if (DataSet.HasData(ds))
            {
                PopulateDataRow(ds.Tables[0], parameterData);
            }
        }

        public static void PopulateDataRow(System.Data.DataTable dt, params object[] parameterData)
        {
            if (DataSet.HasData(dt))
            {
                PopulateDataRow(dt, 0, parameterData);
            }
        }

        /// <summary>
        /// rowIndex must be below the row count; HasData only confirms that at least one row
        /// exists.
        /// </summary>
        public static void PopulateDataRow(System.Data.DataTable dt, int rowIndex, params object[] parameterData)
        {
            if (DataSet.HasData(dt))
            {
                PopulateDataRow(dt.Rows[rowIndex], parameterData);
            }
        }

        /// <summary>
        /// Values go in by position: (7, "Bob") sets columns 0 and 1 and leaves the others as they
        /// are. Passing more values than there are columns makes the indexer throw.
        /// </summary>
        public static void PopulateDataRow(System.Data.DataRow destinationDataRow, params object[] parameterData)
        {
            if (parameterData != null && parameterData.Length != 0)
            {
                for (int i = 0; i < parameterData.Length; i++)
                {
                    destinationDataRow[i] = parameterData[i];
                }
            }
        }
    }
}
