using System.Data;

namespace Primer.Server.DataAccess {
	/// <summary>
	/// A database call that calls the stored procedure its command text names.
	/// </summary>
	public class StoredProcedureDbCall : DbCall {

		/// <summary>
		/// CommandType property
		/// </summary>
		public override CommandType CommandType {
			get { return CommandType.StoredProcedure; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public StoredProcedureDbCall(string connectionString, string commandText)
			: base(connectionString, commandText) {
		}
	}
}
