namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for IUser.
	/// </summary>
    public interface IUser
    {
        /// <summary>
        /// Id, Name and Password are read-only; they change only through the user manager.
        /// </summary>
        int Id
        {
            get;
        }

        string Name
        {
            get;
        }

        string Password
        {
            get;
        }

        /// <summary>
        /// Check's the IUser's permissions to see if they have the right to a given security token
        /// </summary>
        /// <param name="securityToken"></param>
        bool HasRightTo(string securityToken);

        /// <summary>
        /// A property collection of generalized IProperty 
        /// </summary>
        Primer.Common.PropertyCollection UserSettings
        {
            get;
        }


        /// <summary>
        /// User's email address.
        /// </summary>
        string EmailAddress
        {
            get;
        }
    }
}
