namespace Primer.Common
{
	/// <summary>
	/// A database a system connects to: its id, connection string and description.
	/// </summary>
	public class DataBaseEntry
	{
		private string databaseID;
		private string connectionString;
		private bool isDefault;
		private string info;

		public DataBaseEntry(string databaseID, string connectionString, bool isDefault, string info)
		{
			this.databaseID = databaseID;
			this.connectionString = connectionString;
			this.isDefault = isDefault;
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

		/// <summary>
		/// Whether this is the database to use when none is named.
		/// </summary>
		public bool IsDefault
		{
			get { return this.isDefault; }
		}

		public string Info
		{
			get { return this.info; }
		}
	}
}
