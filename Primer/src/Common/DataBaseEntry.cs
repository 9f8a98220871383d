namespace Primer.Common
{
	/// <summary>
	/// A database a system connects to: its id, connection string and description.
	/// </summary>
	public class DataBaseEntry
	{
		private string databaseID;
		private string connectionString;
		private string info;

		/// <summary>
		/// isDefault is not kept: ConnectionHelper always passes false, and nothing asks for it.
		/// </summary>
		public DataBaseEntry(string databaseID, string connectionString, bool isDefault, string info)
		{
			this.databaseID = databaseID;
			this.connectionString = connectionString;
			this.info = info;
		}

		public string DatabaseID
		{
			get { return this.databaseID; }
		}

		public string ConnectionString
		{
			get { return this.connectionString; }
		}

		public string Info
		{
			get { return this.info; }
		}
	}
}
