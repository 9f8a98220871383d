using System.Data;

namespace Primer.Server.DataAccess {
	/// <summary>
	/// A database call that runs its command text as an SQL query.
	/// </summary>
	public class QueryDbCall : DbCall {

		/// <summary>
		/// CommandType property
		/// </summary>
		public override CommandType CommandType {
			get { return CommandType.Text; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public QueryDbCall(string connectionString, string commandText)
			: base(connectionString, commandText) {
		}
	}
}
