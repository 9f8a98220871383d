/*
 * Routes unhandled exceptions into one shared PrimerExceptionForm, whether they are raised on a
 * Windows Forms thread or reach the application domain. Both handlers first make sure the shared
 * form exists and is not disposed. They then pass a localized heading and the exception to
 * ShowException. ShowException moves itself onto the form's thread when called from another one,
 * initializes the form, and shows it modelessly if it is already visible or as a modal dialog
 * otherwise. A failure inside either handler falls back to a plain message box.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Primer.Common;
using Primer.Windows.Forms;
using System.Threading;
using System.Windows.Forms;
using Primer.Common.Globalization.Language;
using Phrases = Primer.Common.Globalization.Language.Phrases;

namespace Primer.Exceptions
{
    #region ExceptionManagement class
    /// <summary>
    /// Shows unhandled exceptions in the exception form.
    /// </summary>
    [Serializable]
    public abstract class ExceptionManagement
    {


        #region Delegates
        /// <summary>
        /// Matches ShowException's signature so that method can be run again on the form's UI
        /// thread through Control.Invoke.
        /// </summary>
        private delegate void ShowErrorEventHandler(string errorMessage, Exception ex);
        #endregion


        #region Overriden methods

        /// <summary>
        /// A private constructor on an abstract class means the type is never instantiated; it is
        /// used only through its static members.
        /// </summary>
        private ExceptionManagement()
        {
        }
        #endregion Overriden methods

        /// <summary>
        /// Shared by all threads; set through ExceptionManagementForm, or else created by the
        /// handlers when the first exception arrives.
        /// </summary>
        protected static PrimerExceptionForm _primerExceptionForm = null;

        #region Shared methods

        /// <summary>
        /// Cached delegate to ShowException, handed to Invoke when the call has to be moved to the
        /// form's thread.
        /// </summary>
        private static ShowErrorEventHandler ShowErrorEvent = new ShowErrorEventHandler(ShowException);

        /// <summary>
        /// Unhandled exception handler.
        /// </summary>
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // A missing form is created, and a disposed one replaced so it is not used again.
                if (_primerExceptionForm == null ||
                       _primerExceptionForm.IsDisposed)
                {
                    _primerExceptionForm = new PrimerExceptionForm();
                }
                // ExceptionObject is typed as object; if it is not an Exception the cast throws
                // and the catch below reports that instead.
                ExceptionManagement.ShowException(Phrases.Dialogs.UNHANDLED_EXCEPTION.Text(), (Exception)e.ExceptionObject);
            }
            catch (Exception dotNetException)
            {
                // Last resort when the form cannot be shown: a fixed text plus the failing handler
                // exception's ToString, not the original exception, goes to a standard message
                // box.
                MessageBox.Show(
                            "Ett allvarligt fel har inträffat.\r\n\r\n" + dotNetException.ToString(),
                            "Fel:",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Global handler.
        /// </summary>
        public static void GlobalExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                // Same create-or-replace step as the domain handler, here for exceptions raised on
                // a Windows Forms UI thread.
                if (_primerExceptionForm == null ||
                    _primerExceptionForm.IsDisposed)
                {
                    _primerExceptionForm = new PrimerExceptionForm();
                }
                ExceptionManagement.ShowException(Phrases.Dialogs.UNHANDLED_EXCEPTION.Text(), e.Exception);
            }
            catch (Exception dotNetException)
            {
                MessageBox.Show(
                            "Ett allvarligt fel har inträffat.\r\n\r\n" + dotNetException.ToString(),
                            "Fel:",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lets startup code supply its own form before the first exception; the handlers replace
        /// it only when it is null or disposed.
        /// </summary>
        public static PrimerExceptionForm ExceptionManagementForm
        {
            get { return _primerExceptionForm; }
            set { _primerExceptionForm = value; }
        }
        #endregion Shared methods


        #region Public methods
        public static void ShowException(string Message, Exception ex)
        {
            // Marshaling happens only when a launcher exists and the form reports a different
            // owning thread; Invoke then runs ShowException again on the form's thread, where
            // InvokeRequired is false and the else branch runs.
            if (Primer.Windows.Application.Launcher != null &&
                _primerExceptionForm != null &&
                _primerExceptionForm.InvokeRequired)
            {
                _primerExceptionForm.Invoke(ShowErrorEvent, new object[] { Message, ex });
            }
            else
            {
                _primerExceptionForm.Init(Message, ex);
                // An already visible form is reused with Show instead of opening a second modal
                // dialog; otherwise ShowDialog blocks the caller until the form closes.
                if (_primerExceptionForm.Visible)
                {
                    _primerExceptionForm.Show();
                }
                else
                {
                    _primerExceptionForm.ShowDialog();
                }
            }
        }



        #endregion Public methods

    }
    #endregion ExceptionManagement class
}
