namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for AuthenticationModeEnum (options for the Primer.Windows.Launcher).
	/// </summary>
    public enum AuthenticationModeEnum
    {
        /// <summary>
        /// Prototype
        /// </summary>
        Prototype,

        /// <summary>
        /// Application
        /// </summary>
        Application,

        /// <summary>
        /// Windows (Active Directory)
        /// </summary>
        Windows,

        /// <summary>
        /// Service
        /// </summary>
        Service
    }
}
