/*
 * Oracle implementation of the DatabaseAccess template. The overrides supply ODP.NET connections,
 * commands and adapters, fill DataSets and derive stored procedure parameters. Each override casts
 * the IDb object back to its Oracle type, so it only accepts objects created by this class's own
 * factory methods. PopulateCommandWithValues binds a DataRow to a command in one of two ways: it
 * matches parameters already on the command to columns by name, or it adds one parameter per
 * column plus an optional RefCursor output. The Execute methods wrap plain SQL or a stored
 * procedure name in a call object and hand it to the inherited GetDataSetWithParameters; GetMenu
 * and GetData build their SQL text here.
 */
#region Using

using System;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using Oracle.DataAccess;
using Oracle.DataAccess.Client;
using Microsoft.Win32;
using System.Collections.Generic;

#endregion Using

namespace Primer.Server.DataAccess {
    /// <summary>
    /// Database access through the Oracle data provider.
    /// </summary>
    internal class OracleAccess : DatabaseAccess {
       
        #region Construction methods
        public OracleAccess()
        {
        }

        /// <summary>
        /// Passes the command timeout on to the base class.
        /// </summary>
        public OracleAccess(int commandTimeOut) : base(commandTimeOut)
        {                   
        }
        #endregion Construction methods

        
        #region Protected methods

        protected override IDbConnection GetConnection(string connectionString) {
            return new OracleConnection(connectionString);
        }
        protected override IDbCommand GetCommand(string commandText) {
            return new OracleCommand(commandText);
        }
        protected override IDbDataAdapter GetAdapter(IDbCommand command) {
            // The cast requires a command that GetCommand created.
            return new OracleDataAdapter((OracleCommand)command);
        }
        protected override void DisposeAdapter(IDbDataAdapter adapter) {
            if (adapter != null)
                ((OracleDataAdapter)adapter).Dispose();
        }
        /// <summary>
        /// The resulting table is named nameOfTableToFill in the DataSet.
        /// </summary>
        protected override void FillDS(IDbDataAdapter adapter, DataSet ds, string nameOfTableToFill) {
            ((OracleDataAdapter)adapter).Fill(ds, nameOfTableToFill);
        }
        /// <summary>
        /// SchemaType.Source takes the incoming column names and types without applying the
        /// adapter's table mappings.
        /// </summary>
        protected override void FillSchema(IDbDataAdapter adapter, DataSet ds, string nameOfTableToFill) {
            ((OracleDataAdapter)adapter).FillSchema(ds, SchemaType.Source, nameOfTableToFill);
        }
        protected override void DoDeriveParameters(string connectionString, IDbCommand command)
        {
            // Asks the database for the stored procedure's parameters and adds them to the
            // command, where PopulateParameters can then fill them.
            OracleCommandBuilder.DeriveParameters((OracleCommand) command);
        }


        /// <summary>
        /// Maps a provider type to a CLR TypeCode. Long, Oracle's long character type, is mapped to
        /// String, and any type without a case, such as Varchar2, TimeStamp or RefCursor, falls
        /// back to Object.
        /// </summary>
        protected virtual TypeCode ConvertOracleDBTypeToNativeTypeCode(OracleDbType type) {
            switch (type) 
            {                    
                case OracleDbType.Int16 :  
                    return TypeCode.Int16;                      
                case OracleDbType.Int32 :
                    return TypeCode.Int32;
                case OracleDbType.Int64 :
                    return TypeCode.Int64;
                case OracleDbType.Long:
                    return TypeCode.String;
                case OracleDbType.Byte :
                    return TypeCode.Byte;
                case OracleDbType.Char :
                    return TypeCode.String;                    
                // Oracle DATE also holds a time of day, so it maps to DateTime.
                case OracleDbType.Date :
                    return TypeCode.DateTime;
                case OracleDbType.Decimal :
                    return TypeCode.Decimal; 
                case OracleDbType.Double :
                    return TypeCode.Double;
                case OracleDbType.Single :
                    return TypeCode.Single;				                																				      
                default :
                    return TypeCode.Object;
            }
        }

        /// <summary>
        /// Receives a CLR type name such as System.Int32 from DataColumn.DataType; upper-casing
        /// makes the match case-insensitive.
        /// </summary>
        protected virtual OracleDbType ConvertSystemTypeToOracleType(string TypeNameString) {
            TypeNameString = TypeNameString.ToUpper();
            switch (TypeNameString) {
                case "SYSTEM.BYTE":
                    return OracleDbType.Byte;
                case "SYSTEM.DATETIME":
                    // DateTime values are sent as TimeStamp, not as Date as in the reverse mapping
                    // above.
                    return OracleDbType.TimeStamp;
                case "SYSTEM.DECIMAL":
                    return OracleDbType.Decimal;
                case "SYSTEM.DOUBLE":
                    return OracleDbType.Double;
                case "SYSTEM.SINGLE":
                    return OracleDbType.Single;
                case "SYSTEM.INT16":
                    return OracleDbType.Int16;
                case "SYSTEM.INT32":
                    return OracleDbType.Int32;
                case "SYSTEM.INT64":
                    return OracleDbType.Int64;
                case "SYSTEM.STRING":
                    return OracleDbType.Varchar2;
                case "SYSTEM.TIMESPAN":
                    return OracleDbType.IntervalDS;
                // Any other name falls back to Varchar2; for example System.Boolean, or
                // SYSTEM.BYTE[] from a byte array column, which does not equal SYSTEM.BYTE.
                default :
                    return OracleDbType.Varchar2;
            }
        }

        protected override void PopulateCommandWithValues(IDbCommand command, DataRow parameterDataRow, string resultsetTableName, bool useAutoMapping) {
            // Auto mapping fills parameters already on the command by name; otherwise parameters
            // are built from the row's columns in column order.
            if (useAutoMapping) {
                this.PopulateParameters((OracleCommand)command, parameterDataRow);
            } else {
                this.PopulateOracleCommandWithoutAutoMapping((OracleCommand)command, parameterDataRow, resultsetTableName);
            }

        }

        protected virtual void PopulateOracleCommandWithoutAutoMapping(OracleCommand oracleCommand, DataRow parameterDataRow, string resultsetTableName) {

            // Each column becomes an input parameter named p plus the column name, so column
            // CUSTNO is bound as pCUSTNO, typed through ConvertSystemTypeToOracleType with size 0.
            for (int I=0; I < parameterDataRow.Table.Columns.Count; I++) {
                string currentColumnName = parameterDataRow.Table.Columns[I].ColumnName;
                // ODP.NET binds by position unless BindByName is set, so the column order must
                // match the procedure's parameter order.
                oracleCommand.Parameters.Add(new OracleParameter("p"+ parameterDataRow.Table.Columns[I].ColumnName,
                    this.ConvertSystemTypeToOracleType(parameterDataRow.Table.Columns[I].DataType.ToString()),
                    0,
                    ParameterDirection.Input));
                // A deleted row has no current version and reading it throws, so the original
                // values are sent instead.
                if (parameterDataRow.RowState == DataRowState.Deleted) {
                    oracleCommand.Parameters["p" + parameterDataRow.Table.Columns[I].ColumnName].Value = parameterDataRow[currentColumnName, DataRowVersion.Original];
                } else {
                    oracleCommand.Parameters["p" + parameterDataRow.Table.Columns[I].ColumnName].Value = parameterDataRow[currentColumnName];
                }
            }
            // A non-null table name means a result set is expected; the RefCursor output is added
            // after all inputs, so it is the last parameter.
            if (resultsetTableName != null) {
                oracleCommand.Parameters.Add("RS_OUT",OracleDbType.RefCursor).Direction=ParameterDirection.Output;
            }
        }

		protected virtual void PopulateParameters(OracleCommand oracleCommand,DataRow parameterDataRow) {
            // Parameters are filled only when the command text splits on dots into exactly two
            // parts, such as PKG.PROC; text with no dot, or with three parts such as
            // SCHEMA.PKG.PROC, leaves every parameter untouched.
            string cmdText = oracleCommand.CommandText;
            if(cmdText.IndexOf(".") != -1) {
                // The upper-cased text is used only in the error messages below.
                cmdText = cmdText.ToUpper();
                string[] objectNameParts = cmdText.Split('.');
                if (objectNameParts.Length == 2) {
                    for (int i=0; i < oracleCommand.Parameters.Count; i++) {
                        // Output parameters and RefCursors are skipped, since their values come
                        // from the database.
                        if (oracleCommand.Parameters[i].Direction== ParameterDirection.Input ||
                            oracleCommand.Parameters[i].Direction==ParameterDirection.InputOutput) {
                            if (oracleCommand.Parameters[i].OracleDbType != OracleDbType.RefCursor) {
                                if (parameterDataRow.RowState == DataRowState.Deleted) {
                                    try
                                    {
                                        // Remove(0, 1) drops the first character of the parameter
                                        // name to find the column, so parameter pCUSTNO reads
                                        // column CUSTNO; deleted rows read the Original version.
                                        oracleCommand.Parameters[i].Value = parameterDataRow[oracleCommand.Parameters[i].ParameterName.Remove(0, 1), DataRowVersion.Original];
                                    }
                                    catch (Exception ex)
                                    {
                                        // A missing column or a failed assignment is rethrown with
                                        // the parameter name and the command text, keeping the
                                        // cause as the inner exception.
                                        throw new Exception(String.Format("Value assignment failed. Parameter name={0}, Stored procedure='{1}'", oracleCommand.Parameters[i].ParameterName, cmdText), ex);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        oracleCommand.Parameters[i].Value = parameterDataRow[oracleCommand.Parameters[i].ParameterName.Remove(0, 1)];
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new Exception(String.Format("Value assignment failed. Parameter name={0}, Stored procedure='{1}'", oracleCommand.Parameters[i].ParameterName, cmdText), ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
		}
				
        #endregion Protected methods


        #region Public methods 

        /// <summary>
        /// Executes an sql-sentence.
        /// </summary>
        /// <param name="sqlQuery">SQL-sentence.</param>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="nameOfDataTableInReturn">Name of table in return adaptor.</param>
        /// <returns>DataSet.</returns>
        public virtual DataSet Execute(string connectionString, string sqlQuery, string nameOfDataTableInReturn) {
			        
            // Plain SQL is run without a parameter row and with auto mapping off.
            QueryDbCall sqlDbCall = new QueryDbCall(connectionString, sqlQuery);
            return this.GetDataSetWithParameters(sqlDbCall, null, nameOfDataTableInReturn, new DataSet(), false);
		}
    		
        public virtual DataSet Execute(string connectionString, string storedProcedureName, DataRow parameterDataRow, string nameOfDataTableInReturn) {

            // Stored procedure calls use auto mapping, so parameter values come from
            // parameterDataRow columns matched by name.
            StoredProcedureDbCall sqlDbCall = new StoredProcedureDbCall(connectionString, storedProcedureName);
            return this.GetDataSetWithParameters(sqlDbCall, parameterDataRow, nameOfDataTableInReturn, new DataSet(), true);
        }

        public virtual DataSet GetMenu(string connectionString, string nameOfDataTableInReturn,string menuCode) {
            // CreateQuery embeds menuCode in the SQL text as a string literal rather than as a
            // bound parameter.
            return  this.Execute(connectionString, CreateQuery(menuCode), nameOfDataTableInReturn);
        }

        public virtual DataSet GetData(string connectionString, string nameOfDataTableInReturn, string customer) {            
            return  this.Execute(connectionString, CreateDataQuery(customer),nameOfDataTableInReturn);
        }

        public virtual DataSet GetData(string connectionString, string storedProcedureName, DataRow oracleParameters, string nameOfDataTableInReturn) {
            // Same as the four-argument Execute.
            return this.Execute(connectionString, storedProcedureName, oracleParameters, nameOfDataTableInReturn);
        }
        #endregion

        #region private

        private string CreateDataQuery(string cust) {
            // Fixed query returning desc1 and code for the active CSGM codes except OTH, where
            // lang equals dbpp_gen.getlang, ordered by desc1.
            return @"select desc1, code
from wh.tc_pccodeDESC
where codet='CSGM'
  and act='1'
  and code != 'OTH'
  and lang = dbpp_gen.getlang
order by desc1";

        }

        private string CreateQuery(string menuCode) {
            // Single quotes are doubled so menuCode stays inside the SQL string literal: O'MENU
            // becomes O''MENU. A null menuCode concatenates as an empty literal, which Oracle
            // treats as NULL, so the tree part returns no rows.
            string escapedMenuCode = menuCode == null ? null : menuCode.Replace("'", "''");
            // Every row has the columns state, depth, LABEL, icon and val. The union builds an
            // exit entry, a favorites header, the current user's favorites, a main menu header,
            // and then the menu tree walked with CONNECT BY from formname equal to menuCode, with
            // depth LEVEL + 1 and siblings ordered by colno. Entries are kept only where
            // dbpp_tlib.get_auth is below 9, or, for submenus, where dbpp_tlib.showmenu returns 1.
            // Submenu rows carry tbfrm in val; other entries carry colno formatted by to_char
            // followed by formname.
            return @"SELECT state,
                                    depth,
                                    LABEL,
                                    icon,
                                    val
                                    FROM
                                      (SELECT -1 state,
                                         1 depth,
                                         dbpp_tlib.langlbl(nvl(tbparam1,    tblabel),    0) LABEL,
                                         'hdexit' icon,
                                         'EXIT' val,
                                         -5 colno
                                       FROM wh.tc_pctoolbar
                                       WHERE formname = 'FAVORITE'
                                       AND usrgrp = 'DEFAULT'
                                       AND colno = 0
                                       UNION ALL
                                       SELECT 1 state,
                                         1 depth,
                                         decode(0,    '0',    'favorites',    '2',    'favoriter',    '5',    'favoritos',    'favorites') LABEL,
                                         'hdopened' icon,
                                         'favorite' val,
                                         -4 colno
                                       FROM dual
                                       UNION ALL
                                       SELECT -1 state,
                                         2 depth,
                                         decode(tbtype,    'MENU',    '',    'excel',    '',    'word',    '',    'pdf',    '',    'browser',    '',    tbfrm || '') || dbpp_tlib.langlbl(tblabel,    0) LABEL,
                                         decode(tbtype,    'MENU',    'hdclosed ',    'excel',    'hdnavexcel ',    'word',    'hdnavword',    'pdf',    'hdnavpdf',    'browser',    'hdnavbrowser',    'hdappl') icon,
                                         decode(tbtype,    'MENU',    tbfrm,  (to_char(colno,    '00') || formname)) val,
                                         colno
                                       FROM wh.tc_pctoolbar
                                       WHERE formname = 'FAVORITE'
                                       AND usrgrp = USER
                                       AND colno > 0
                                       AND(tbtype <> 'MENU'
                                       AND dbpp_tlib.get_auth(USER,    tbfrm) < 9)
                                       UNION ALL
                                       SELECT 1 state,
                                         1 depth,
                                         decode(0,    '0',    'mainmenu ',    '2',    'huvudmeny ',    '5',    'menu principal',    'mainmenu') LABEL,
                                         'hdopened' icon,
                                         'menu' val,
                                         -1 colno
                                       FROM dual
                                       UNION ALL
                                       SELECT *
                                       FROM
                                        (SELECT -1 state,
                                           LEVEL + 1 depth,
                                           decode(tbtype,    'MENU',    '',    'excel',    '',    'word',    '',    'pdf',    '',    'browser',    '',    tbfrm || ' ') || dbpp_tlib.langlbl(tblabel,    0) LABEL,
                                           decode(tbtype,    'MENU',    'hdclosed',    'excel',    'hdnavexcel',    'word',    'hdnavword',    'pdf',    'hdnavpdf',    'browser',    'hdnavbrowser',    'hdappl') icon,
                                           decode(tbtype,    'MENU',    tbfrm,  (to_char(colno,    '00') || formname)) val,
                                           colno
                                         FROM wh.tc_pctoolbar
                                         WHERE tbfrm IS NOT NULL
                                         AND colno > 0
                                         AND((tbtype <> 'MENU' AND dbpp_tlib.get_auth(USER,    tbfrm) < 9) OR(tbtype = 'MENU' AND dbpp_tlib.showmenu(tbfrm) = 1)) 
                                         START WITH formname = '" + escapedMenuCode + "' CONNECT BY formname = PRIOR tbfrm\r\n                                         AND 'MENU' = PRIOR tbtype\r\n                                         ORDER siblings BY colno)\r\n                                      vs)\r\n                                    v";            
        }

        #endregion private
    }
}
