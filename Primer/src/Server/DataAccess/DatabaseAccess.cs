using System;
using System.Data;
using System.Data.Common;

namespace Primer.Server.DataAccess {
	/// <summary>
	///	This class is a dbms agnostic database access class
	/// </summary>
	public abstract class DatabaseAccess {
		/// <summary>
		/// To run queries without a transaction leave this null!
		/// </summary>
		protected IDbTransaction tx;

		/// <summary>
		///	Returns an IDbConnection object for the given connection string.
		/// </summary>
		/// <returns>An IDbConnection object</returns>
		protected abstract IDbConnection GetConnection(string connectionString);

		/// <summary>
		///	Create a DbCommand to be used. This function just creates it and sets the
		///	type to use to text only. Does not bind it to a connection or tx or sets arguments.
		/// Autodispose of the command object is expected to be called
		/// </summary>
		/// <param name="commandText">The Sql string</param>
		/// <returns>IDbCommand</returns>
		protected abstract IDbCommand GetCommand(string commandText);


		/// <summary>
		/// Returns a data adapter object
		/// </summary>
		/// <param name="command">The Command with whiuch to get the object.</param>
		/// <returns></returns>
		protected abstract IDbDataAdapter GetAdapter(IDbCommand command);

		/// <summary>		
		/// Disposes the data adapter if this is needed. I contains the all stuff required for this.
		/// </summary>
		/// <param name="adapter">The adapter.</param>
		protected abstract void DisposeAdapter(IDbDataAdapter adapter);

		/// <summary>
		/// Fills the given DataSet. It fills in a table, if a name is given, or
		/// in fact the next tabel in the row, if no name is given.
		///	It contains the name parameter, since modifying the table name at runtime causes
		///	trouble with links inside the dataset.
		/// </summary>
		/// <param name="adapter">The adapter.</param>
		/// <param name="ds">The Dataset to fill.</param>
		/// <param name="nameOfTableToFill">The name in the list of tables in the data set. Descriptive only.</param>
		protected abstract void FillDS(IDbDataAdapter adapter, DataSet ds, string nameOfTableToFill);

		/// <summary>
		/// This fills in te schema only. This function is used, when not all fields
		/// are requested and thus the already filled fields are good to keep.
		/// </summary>
		/// <param name="adapter">The adapter.</param>
		/// <param name="ds">The Dataset to fill.</param>
		/// <param name="nameOfTableToFill">The name in the list of tables in the data set. Descriptive only.</param>
		protected abstract void FillSchema(IDbDataAdapter adapter, DataSet ds, string nameOfTableToFill);

		/// <summary>
		/// This function populates the command with the set of parameters calling the correct
		/// method on the underlying DBMS.
		/// It's expected that overrider calls this base method as the first so command object
		/// is populated with the parameters first. And then params from auto mapping, if any, will be derived.
		/// </summary>
		/// <param name="command">The IDbCommand.</param>
		/// <param name="parameterDataRow">The parameter data row.</param>
		/// <param name="resultsetTableName">Name of the resultset table.</param>
		/// <param name="useAutoMapping">If true, then parameters are created according to the data row,
		/// else only if resultsetTableName is not null and a table exists with the resultset table name
		/// the parameters in the command are populated for the results. Else only the one from the parameterDataRow.
		/// If true, then the parameters from the autmapping override already created params by the same name.
		/// </param>
		protected abstract void PopulateCommandWithValues(IDbCommand command, DataRow parameterDataRow, string resultsetTableName, bool useAutoMapping);

		/// <summary>
		/// Does the derive parameters, if applicable on that dbms. This function is called
		/// from within BorrowOrCreateCommand, after the command is rightly created.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <param name="cmd">The cmd.</param>
		protected abstract void DoDeriveParameters(string connectionString, IDbCommand cmd);

		/// <summary>
		/// CommandTimeout
		/// </summary>
		private int commandTimeout = 30;

		/// <summary>
		/// CommandTimeout property
		/// </summary>
		public virtual int CommandTimeout {
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseAccess"/> class.
		/// </summary>
		public DatabaseAccess() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseAccess"/> class.
		/// </summary>
		/// <param name="commandTimeout">The command timeout.</param>
		public DatabaseAccess(int commandTimeout)
			: this() {
			// Assigns the field directly, so an overriding CommandTimeout setter is not run from
			// this constructor.
			this.commandTimeout = commandTimeout;
		}

		/// <summary>
		/// Converts the type of the DB specific type to it's native CLR type.
		/// Overrider can override this to convert the dbms specific type, for instane NumberType in ORACLE
		/// to System.Int32 type for example.
		/// </summary>
		/// <param name="dbSpecificType">Type of the DB specific.</param>
		/// <returns></returns>
		protected virtual Type ConvertDbSpecificTypeToNativeType(DbType dbSpecificType)
		{
			// Any DbType not listed, such as Byte, Date or Currency, falls through to object. The
			// OutParams column for such a parameter is then untyped.
			switch (dbSpecificType)
			{
				case DbType.AnsiString: { return typeof(string); }
				case DbType.AnsiStringFixedLength: { return typeof(string); }
				case DbType.Binary: { return typeof(byte[]); }
				case DbType.Boolean: { return typeof(bool); }
				case DbType.StringFixedLength: { return typeof(string); }
				case DbType.String: { return typeof(string); }
				case DbType.DateTime: { return typeof(DateTime); }
				case DbType.Decimal: { return typeof(Decimal); }
				case DbType.Double: { return typeof(Double); }
				case DbType.Int16: { return typeof(short); }
				case DbType.Int32: { return typeof(int); }
				case DbType.Int64: { return typeof(long); }
				case DbType.Single: { return typeof(float); }
				case DbType.Guid: { return typeof(Guid); }
				default: { return typeof(object); }

			}
		}

		/// <summary>
		/// This is the new routine to call instead of the one being called now.
		/// Overloaded version of GetDataSet
		/// </summary>
		/// <param name="dbCall">dbCall</param>
		/// <param name="parameterDataRow">parameterDataRow</param>
		/// <param name="nameOfDataTableInReturn">nameOfDataTableInReturn</param>
		/// <param name="dsret">dsret</param>
		/// <param name="autoMapParameters">autoMapParameters</param>
		/// <returns>DataSet</returns>
		protected virtual DataSet GetDataSetWithParameters(DbCall dbCall, DataRow parameterDataRow,
			string nameOfDataTableInReturn, DataSet dsret, bool autoMapParameters) {
			// Always passes false for returnOutputParameters, so no OutParams table is added by
			// this call.
			return PopulateDataSet(dbCall, parameterDataRow, nameOfDataTableInReturn, dsret, autoMapParameters, false);
		}

		/// <summary>
		/// In an output parameters row for an SP
		/// </summary>
		/// <param name="command">IDbCommand</param>
		/// <returns>DataTable</returns>
		protected virtual DataTable GetOutputParametersAndReturnValueForSP(IDbCommand command) {
			// The table always has exactly one row. "Param" holds the return value and stays at
			// its default of 0 when the command has no ReturnValue parameter.
			DataTable dt = new DataTable("OutParams");
			DataColumn dc = new DataColumn("Param", typeof(int));
			dc.DefaultValue = 0;
			dt.Columns.Add(dc);
			dt.Rows.Add(dt.NewRow());
			//Iterate to create columns
			foreach (IDataParameter p in command.Parameters) {
				if (p.Direction == ParameterDirection.ReturnValue) {
					// A null Value converts to 0, but a DBNull return value makes Convert.ToInt32
					// throw.
					dt.Rows[0]["Param"] = Convert.ToInt32(p.Value);
				} else if (p.Direction == ParameterDirection.InputOutput
					|| p.Direction == ParameterDirection.Output) {
					// Drops the first character of the name, so "@total" becomes the column
					// "total". An empty name throws here. Two parameters that differ only in that
					// first character, or a parameter named "?Param", throw on Columns.Add as
					// duplicate column names.
					String columnName = p.ParameterName.Remove(0, 1);
					dt.Columns.Add(new DataColumn(columnName, ConvertDbSpecificTypeToNativeType(p.DbType)));
					dt.Rows[0][columnName] = p.Value;
				}
			}//Iterate to create columns
			// Marks the row as Unchanged, so GetChanges on the returned set does not pick up this
			// table's values as edits.
			dt.AcceptChanges();
			return dt;
		}

		/// <summary>
		/// Populates the an existing DataSet with data by executing the passed in SelectCommand.
		/// </summary>
		/// <param name="dbCall">The database call with all information required to perform it.</param>
		/// <param name="parameterDataRow">A row with parameters which must have the same name as the data command parameters. If a parameter in the select command object already exists it will be overriden by these values.</param>
		/// <param name="resultsetTableName">Normally when filling in a dataset the data adapter when returns a resultset only only create a table in the dataset with a name like "Table".
		/// to give the table the needed name the user should :
		/// DataTableMappings.Add( "Table", "intfTransClaim.TransClaimTable")
		/// But to do that in a DBMS agnostic manner will require casting to the native
		/// adapter object (which is forbidden) or force the implementation of a new method
		/// here to override the table name to the needed one. The later is bad for derived class
		/// implementors - they may forget to implement the needed override.
		/// So instead this method accepts a name of the dataset in resultsetTableName parameter and
		/// after the adapter fills the dataset with the data from the database it looks if this table exists
		/// in the data set, and renames it to the needed one. If specified table name is not found then no error is generated
		/// as the rowset may simply contain no rows.
		/// </param>
		/// <param name="dsret">The DataSet instance to populate with the data returned from the SelectCommand.</param>
		/// <param name="autoMapParameters">if set to <c>true</c> [automatic map parameters].</param>
		/// <param name="returnOutputParameters">if set to <c>true</c> add the output parameters from the call into the dataset - into a special table called OutParams.</param>
		/// <returns>DataSet</returns>
		protected virtual DataSet PopulateDataSet(DbCall dbCall, DataRow parameterDataRow, string resultsetTableName, DataSet dsret, bool autoMapParameters, bool returnOutputParameters) {
			IDbCommand cmd = null;
			try {
				// The command returned here is bound to an open connection. Both are closed and
				// released in the finally block below.
				cmd = BorrowOrCreateCommand(dbCall);
				if (parameterDataRow != null) {
					// Parameters are filled only when a row is given. A stored procedure then runs
					// with just what DoDeriveParameters set up.
					PopulateCommandWithValues(cmd, parameterDataRow, resultsetTableName, autoMapParameters);
				}
				IDbDataAdapter da = GetAdapter(cmd);
				// Clearing removes the old rows but keeps the columns and relations, so the fill
				// does not append to or merge with earlier results.
				if (dsret.Tables.Contains(resultsetTableName)) { dsret.Tables[resultsetTableName].Clear(); } //Clear the table, so values discarded
				if (resultsetTableName != null && resultsetTableName.Length > 0) {
					// A named fill goes through the override so the existing table is kept under
					// its name, rather than renamed after the fill.
					FillDS(da, dsret, resultsetTableName);
				}
				else {
					da.Fill(dsret);
					if (dsret.Tables.Count > 0 && resultsetTableName != null &&
						resultsetTableName.Length > 0 && dsret.Tables[0].TableName != resultsetTableName) {
						//Text results get the CommandText as the table name after Fill is called. Reset it back to the orig value.
						dsret.Tables[0].TableName = resultsetTableName;
					}
				}
				// Output parameters are read only after the fill, because their values are
				// available only once the results have been consumed.
				DisposeAdapter(da);
				da = null;
				//If ReturnOutputParameters is set and the command is a SP - add output parameters in the dataset
				//in the form of a table called OutParams.
				if (returnOutputParameters && dbCall.CommandType == CommandType.StoredProcedure) {
					//Create the output parameters table
					DataTable dt = GetOutputParametersAndReturnValueForSP(cmd);
					if (dt != null && dsret != null) {
						// OutParams is added to the set as is. A set that already holds a table of
						// that name makes Add throw, and the exception is wrapped below.
						dsret.Tables.Add(dt);
					}
				}
				return dsret;
			}
			catch (Exception e) {
				// Every failure is wrapped with the table name as context, and the original
				// exception is kept as the inner exception.
				throw new Exception(
					String.Concat("Database operation failed For datatable in return with name=",
					resultsetTableName), e);
			}
			finally {
				if (cmd != null) {
					if (cmd.Connection != null) {
						cmd.Connection.Close();
						cmd.Connection.Dispose();
					}
					cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// This function gets a connection with the conn string and opens it.
		/// Then a command is created and bound to the connection.
		/// </summary>
		/// <param name="dbCall">The database call with all information required to perform it.</param>
		/// <returns>Open IDbCommand</returns>
		protected virtual IDbCommand BorrowOrCreateCommand(DbCall dbCall) {
			IDbConnection conn = null;
			// Outside the try, so a failure in GetConnection is not wrapped and there is no
			// connection to close.
			conn = GetConnection(dbCall.ConnectionString);
			try {
				OpenConnection(conn);
				IDbCommand cmd = null;
				if (cmd == null) {
					cmd = GetCommand(dbCall.CommandText);
					cmd.CommandType = dbCall.CommandType;
					cmd.Connection = conn;
					// Parameters are derived only for stored procedures. Text commands get them
					// only from PopulateCommandWithValues.
					if (dbCall.CommandType == CommandType.StoredProcedure) {
						//Derive parameters for SP
						DoDeriveParameters(dbCall.ConnectionString, cmd);
					}
				}
				// A null tx runs the command outside any transaction. The timeout is copied at
				// creation, so a later change to CommandTimeout does not affect this command.
				cmd.Connection = conn;
				cmd.Transaction = tx;
				cmd.CommandTimeout = CommandTimeout;
				return cmd;
			}
			catch (Exception e) {
				// On failure the connection is closed and released here. On success it stays open
				// and belongs to the returned command.
				if (conn != null) {
					conn.Close();
					conn.Dispose();
				}
				// The message includes dbCall.ToString(), which leaves out the connection string and
				// its credentials.
				throw new Exception("Database command failed Command could not be created for: " + dbCall.ToString(), e);
			}
		}

		/// <summary>
		/// This function renders connection open. It can be overriden for instance for
		/// SqlClient to go off the pooling (in such cases, if the overrider is wise enough).
		/// 
		/// </summary>
		/// <param name="conn"></param>
		protected virtual void OpenConnection(IDbConnection conn) {
			// A broken connection cannot be opened again without being closed first. After the
			// Close it falls into the Closed branch below.
			if (conn.State == ConnectionState.Broken) {
				conn.Close();
			}
			// A connection that is already open, or in another state, is left as it is.
			if (conn.State == ConnectionState.Closed) {
				conn.Open();
			}
		}
	}

	/// <summary>
	/// Base class for DTOs
	/// </summary>
	public abstract class DbCall {

		/// <summary>
		/// ConnectionString property
		/// </summary>
		private string connectionString;				//Connection string

		/// <summary>
		/// ConnectionString property
		/// </summary>
		public string ConnectionString {
			get { return connectionString; }
			set { connectionString = value; }
		}

		/// <summary>
		/// CommandText property
		/// </summary>
		private string commandText;

		/// <summary>
		/// CommandText property
		/// </summary>
		public string CommandText {
			get { return commandText; }
			set { commandText = value; }
		}

		/// <summary>
		/// CommandType property
		/// </summary>
		public abstract CommandType CommandType { get; }

		/// <summary>
		/// Constructor
		/// </summary>		
		protected DbCall(string connectionString, string commandText) {
			// Both values are stored as given, and neither is checked for null or empty.
			this.connectionString = connectionString;
			this.commandText = commandText;
		}

		/// <summary>
		/// To string.
		/// </summary>
		/// <returns>string</returns>
		public override string ToString() {
			// The "Command Type" shown is the name of the DbCall subclass, not the CommandType
			// property. The connection string is left out, as it may hold a password.
			return String.Format("[Command Type={0}, Command Text={1}]",
			GetType().Name, CommandText);
		}
	}
}
