namespace Primer.Windows.Launcher
{
    public interface IUserManager
    {
        /// <summary>
        /// True when the user abandoned login, as opposed to failing it.
        /// </summary>
        bool Cancelled
        {
            get;
        }

        /// <summary>
        /// Login dialog.
        /// </summary>
        bool Login();

        /// <summary>
        /// This Login overload authenticates the user against UserName, based on the Launcher.StarupArgs.AuthenticationMode.
        /// </summary>
        /// <remarks>
        /// The AuthenticationMode uses prototype / can be overriden with a concrete object or runtime argument.
        /// </remarks>
        bool Login(string UserName, string Password);


        /// <summary>
        /// Reloads the current user's data.
        /// </summary>
        void Reload();

        /// <summary>
        /// Current user.
        /// </summary>
        IUser User
        {
            get;
        }
        
        /// <summary>
        /// Launches a Form to allow the priviliges to be associated with user's.
        /// </summary>
        void ManagePriviliges();
        
        /// <summary>
        /// Launches a Form to allow the roles to be associated with a user's.
        /// </summary>
        void ManageRoles();

        /// <summary>
        /// Launches a Form to allow the functions to be associated with priviliges.
        /// </summary>
        void ManageFunctions();
    }
}
