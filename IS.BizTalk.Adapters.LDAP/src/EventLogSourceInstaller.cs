using System.Collections;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// Represents the installer used for our custom logging
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class EventLogSourceInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventLogSourceInstaller()
        {
            
        }

        /// <summary>
        /// Overrides the "Installer.Install" method.
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The event source is registered at install time so it exists before the adapter first
            // logs.
            LogHelper.CreateEventSource();
        }

        /// <summary>
        /// Overrides the "Installer.Rollback" method.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            // Undoes the registration made in Install when setup is rolled back.
            LogHelper.DeleteEventSource();
        }

    }
}
