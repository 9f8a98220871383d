namespace Primer.Common.DataSource
{
	/// <summary>
	/// XPaths into the system configuration file that ConnectionHelper reads.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The System elements that have a SystemID.
		/// </summary>
		public const string XPATH_PRIMER_SYSTEMCONFIGURATION_SYSTEMS_SYSTEM_SYSTEMID = "/PrimerSystemConfiguration/Systems/System[SystemID]";
	}
}
