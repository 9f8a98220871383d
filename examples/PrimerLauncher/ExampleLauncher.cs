/*
 * Implements the launcher contract for the example program, with in-memory collections, a
 * single-user user manager and message-box error reporting. Action passes whatever the shell
 * reports straight on to the ActionRaised subscribers. Quit needs GUI to be assigned first,
 * because it shows its question over GUI.Form and closes that form. Once it starts closing, the
 * isClosingDown flag makes any later Quit call return false without asking again.
 * ExampleUserManager swaps in a new ExampleUser on every login, and ExampleExceptions keeps the
 * last message it showed so that ShowLastError can show it again.
 */
using System;
using System.Windows.Forms;
using Primer.Common;
using Primer.Windows.Launcher;

namespace PrimerLauncher
{
    /// <summary>
    /// The program's side of the launcher: what the shell asks of the program that runs it. Actions
    /// go on to the listeners of ActionRaised; quitting closes the main form.
    /// </summary>
    public sealed class ExampleLauncher : ILauncher
    {
        private readonly StartUpEventArgs startupArgs;
        private readonly IUserManager userManager = new ExampleUserManager();
        private readonly IExceptions exceptions = new ExampleExceptions();
        private readonly PropertyCollection runTimePropertyCollection = new PropertyCollection();
        private readonly LogCollection logCollection = new LogCollection();
        private readonly DataBaseEntryCollection dataBaseEntryCollection = new DataBaseEntryCollection();
        private bool isClosingDown;

        public ExampleLauncher(string[] args)
        {
            // The arguments are marked as this instance's own (true), since the constructor is the
            // only place they are ever set.
            startupArgs = new StartUpEventArgs(true, args);
            // By default quitting asks first; set QuitApplicationDialog to false to close without
            // the Yes/No question.
            QuitApplicationDialog = true;
        }

        /// <summary>
        /// Raised for each action the shell reports (pages added, closed or selected, the user changed).
        /// </summary>
        public event EventHandler ActionRaised;

        public void Action(object sender, EventArgs e)
        {
            // With no subscribers the action is dropped without any notice.
            if (ActionRaised != null) ActionRaised(sender, e);
        }

        public IGUI GUI { get; set; }

        public string RunningPath
        {
            // This follows the process's current directory, so it can change while the program
            // runs and need not be the executable's folder.
            get { return Environment.CurrentDirectory; }
        }

        public bool QuitApplicationDialog { get; set; }

        /// <summary>
        /// Asks first when QuitApplicationDialog is set, then closes the main form. Returns true when
        /// the user chose to stay.
        /// </summary>
        public bool Quit()
        {
            // A repeated call after closing has begun returns false at once, so the question is
            // not asked twice and the close goes ahead.
            if (isClosingDown) return false;
            // Any answer other than Yes returns true, which means the user stays. GUI and its Form
            // must already be set, or this line throws.
            if (QuitApplicationDialog && MessageBox.Show(GUI.Form, "Quit " + SystemName + "?", SystemName, MessageBoxButtons.YesNo) != DialogResult.Yes) return true;
            // The flag is set before Close, so a Quit reached again while the form closes takes
            // the early return above.
            isClosingDown = true;
            GUI.Form.Close();
            return false;
        }

        public bool IsClosingDown
        {
            get { return isClosingDown; }
        }

        public IExceptions Exceptions
        {
            get { return exceptions; }
        }

        public StartUpEventArgs StartupArgs
        {
            get { return startupArgs; }
        }

        public PropertyCollection RunTimePropertyCollection
        {
            get { return runTimePropertyCollection; }
        }

        public LogCollection LogCollection
        {
            get { return logCollection; }
        }

        public DataBaseEntryCollection DataBaseEntryCollection
        {
            get { return dataBaseEntryCollection; }
        }

        public string SystemName
        {
            get { return "PrimerLauncher"; }
        }

        public int SystemID
        {
            get { return 1; }
        }

        public IUserManager UserManager
        {
            get { return userManager; }
        }

        public void ShowSQLAdminForm()
        {
            // Callers must not offer the SQL admin form for this launcher, because both of its
            // methods throw.
            throw new NotSupportedException("The example has no SQL admin form.");
        }

        public void CloseSQLAdminForm()
        {
            throw new NotSupportedException("The example has no SQL admin form.");
        }
    }

    /// <summary>
    /// One user, the one logged on to the machine; logging on as another takes the name given.
    /// </summary>
    public sealed class ExampleUserManager : IUserManager
    {
        /// <summary>
        /// The user starts as the Windows account name, so User is not null even before any Login
        /// call.
        /// </summary>
        private IUser user = new ExampleUser(Environment.UserName);

        public bool Cancelled
        {
            get { return false; }
        }

        public bool Login()
        {
            // Logging on without arguments uses the account name and an empty password.
            return Login(Environment.UserName, string.Empty);
        }

        public bool Login(string UserName, string Password)
        {
            // Every login succeeds and ignores the password. The new user replaces the old one and
            // drops the previous user's UserSettings.
            user = new ExampleUser(UserName);
            return true;
        }

        public void Reload()
        {
        }

        public IUser User
        {
            get { return user; }
        }

        public void ManagePriviliges()
        {
            throw new NotSupportedException("The example has no privileges.");
        }

        public void ManageRoles()
        {
            throw new NotSupportedException("The example has no roles.");
        }

        public void ManageFunctions()
        {
            throw new NotSupportedException("The example has no functions.");
        }
    }

    /// <summary>
    /// A user with every right.
    /// </summary>
    public sealed class ExampleUser : IUser
    {
        private readonly string name;
        private readonly PropertyCollection userSettings = new PropertyCollection();

        public ExampleUser(string name)
        {
            this.name = name;
        }

        public int Id
        {
            get { return 1; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Password
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Every security token is granted, whatever its value.
        /// </summary>
        public bool HasRightTo(string securityToken)
        {
            return true;
        }

        public PropertyCollection UserSettings
        {
            get { return userSettings; }
        }

        public string EmailAddress
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Logs errors through Primer's log and shows them in a message box.
    /// </summary>
    public sealed class ExampleExceptions : IExceptions
    {
        private string lastError;

        public void Log(string msg, Exception ex)
        {
            // Errors are written to Primer's shared log; nothing goes to the local event log,
            // matching Log2LocalEventLog.
            Primer.Common.Log.Error(msg, ex);
        }

        public void Show(string msg, Exception ex)
        {
            Log(msg, ex);
            // The message is kept so ShowLastError can show it again later. ex must not be null,
            // because its Message is read here.
            lastError = msg + Environment.NewLine + ex.Message;
            ShowLastError();
        }

        public bool Log2LocalEventLog
        {
            get { return false; }
        }

        public void ShowLastError()
        {
            // Before the first Show, lastError is null and nothing is displayed.
            if (lastError != null) MessageBox.Show(lastError, "PrimerLauncher", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
