/*
 * Declares the launcher's application-wide services. It extends IAction and exposes the GUI
 * adaptor, the user manager, exception handling, the startup arguments, and the run-time property,
 * log and database entry collections. It also covers quitting, the closing-down state and the SQL
 * admin form.
 */
using System.Windows.Forms;
using System.Data;

using Primer.Common;


namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for ILauncher.
	/// </summary>
	public interface ILauncher: IAction
	{

        string RunningPath
        {
            get;
        }

        bool QuitApplicationDialog
        {
            get;
            set;
        }


        bool Quit();

		bool IsClosingDown
		{
			get;
		}

		IExceptions Exceptions
		{
			get;
		}

		StartUpEventArgs StartupArgs
        {
            get;
        }

		Primer.Common.PropertyCollection RunTimePropertyCollection
		{
            get;
		}

        Primer.Common.LogCollection LogCollection
        {
            get;
        }


		Primer.Common.DataBaseEntryCollection DataBaseEntryCollection
		{
			get;
		}

        string SystemName
        {
            get;
        }
        
        int SystemID
        {
            get;
        }

		IUserManager UserManager
		{
			get;
		}


        /// <summary>
        /// Opening and closing the SQL admin form are separate calls, so callers pair them.
        /// </summary>
        void ShowSQLAdminForm();
        void CloseSQLAdminForm();

        IGUI GUI
        {
            get;
        }

    }
}
