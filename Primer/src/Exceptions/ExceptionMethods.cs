/*
 * Central client-side error handling: reports exceptions to the user through one shared
 * PrimerExceptionForm, optionally logs them to the local application event log, and formats
 * exceptions as readable text. OnThreadException is the entry point for UI-thread exceptions: it
 * notifies ExceptionRaised subscribers, logs when Log2LocalEventLog is set, and shows the form
 * when ShowErrors is set, in that order. Every ShowError overload funnels into the six-argument
 * one, which initializes the shared form and opens it modally unless it is already modal. The text
 * helpers walk an exception's InnerException chain, giving SQL Server and framework exceptions
 * their own layouts.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Web;
using Primer.Common;
using Primer.Windows.Forms;
using System.Threading;
using System.Windows.Forms;
using Primer.Common.Globalization.Language;
using Phrases = Primer.Common.Globalization.Language.Phrases;

namespace Primer.Exceptions {
    #region ExceptionMethods class
    /// <summary>
    /// ExceptionMethods wich holds methods for exception handling.
    /// </summary>
    public static class ExceptionMethods {

        #region Private types

        /// <summary>
        /// The values are passed unchanged to the Win32 MessageBeep call as its sound type; Beep
        /// uses only Error.
        /// </summary>
        private enum MessageBeepTypeEnum : int {
            Default = -1,
            Ok = 0,
            Error = 16,
            Question = 32,
            Warning = 48,
            Information = 64,
        }

        #endregion Private types


        #region Private methods

        /// <summary>
        /// SetLastError makes a failed call's Win32 error readable through
        /// Marshal.GetLastWin32Error; the call returns false on failure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MessageBeep", SetLastError = true)]
        static extern bool MessageBeep(MessageBeepTypeEnum type);

        #endregion Private methods


        #region Delegates

        /// <summary>
        /// Signature of the six-argument ShowError overload.
        /// </summary>
        private delegate void ShowErrorEventHandler(bool LogInErrorForm, string ErrorMessage, Exception ex, string title, DialogIconEnum icon, Object SomeObject);
        #endregion

        #region Events

        /// <summary>
        /// Raised first by OnThreadException, before logging and display, with the same sender and
        /// event args.
        /// </summary>
        public static event ExceptionEventHandler ExceptionRaised;
        
        #endregion

        #region Overridden methods

        #endregion Overridden methods


        #region Shared properties
        /// <summary>
        /// Created when the class is first used, so a form exists before any error arrives;
        /// SetCustomForm can swap it.
        /// </summary>
        private static PrimerExceptionForm errorHandlingForm = new PrimerExceptionForm();
        /// <summary>
        /// Off by default: OnThreadException writes to the event log only after this is enabled.
        /// </summary>
        private static bool log2LocalEventLogBool = false;
        /// <summary>
        /// On by default: OnThreadException shows the form unless this is cleared.
        /// </summary>
        private static bool showErrorsBool = true;
        private static int errorsCount = 0;

        public static bool Log2LocalEventLog {
            get {
                return log2LocalEventLogBool;
            }
            set {
                log2LocalEventLogBool = value;
            }
        }

        public static bool ShowErrors {
            get {
                return showErrorsBool;
            }
            set {
                showErrorsBool = value;
            }
        }

        public static int ErrorsCount {
            get { 
                return errorsCount; 
            }
            set { 
                errorsCount = value; 
            }
        }

        #endregion Shared properties


        #region Shared methods

        /// <summary>
        /// Produce a beep that is routed through the soundcard 
        /// as a regular noise
        /// </summary>
        public static void Beep() {
            MessageBeep(MessageBeepTypeEnum.Error);
        }

        /// <summary>
        /// Closes and disposes the current form before replacing it. The new form must be a
        /// PrimerExceptionForm or a subclass, because the cast throws InvalidCastException for any
        /// other Form.
        /// </summary>
        public static void SetCustomForm(System.Windows.Forms.Form frmEH) {
            if (errorHandlingForm != null)
            {
                errorHandlingForm.Close();
                errorHandlingForm.Dispose();
                errorHandlingForm = null;
            }
            errorHandlingForm = (PrimerExceptionForm)frmEH;
        }

        private static ShowErrorEventHandler ShowErrorEvent = new ShowErrorEventHandler(ShowError);

        public static void OnThreadException(Object Sender, ThreadExceptionEventArgs t) {
            try
            {
                // The null check skips raising the event when nobody has subscribed.
                if (ExceptionRaised != null)
                {
                    ExceptionRaised(Sender, t);
                }
                if (log2LocalEventLogBool) {
                    Log.Log2LocalApplicationEventLog(t.Exception);
                }
                // The standard error text is the message and the unhandled-exception phrase is the
                // title, with logging in the form turned on.
                if (showErrorsBool) {
                        ExceptionMethods.ShowError(true, 
                        Phrases.Exceptions.ERROR_STANDARD_MESSAGE.Text(),
                        t.Exception, Phrases.Dialogs.UNHANDLED_EXCEPTION.Text(), DialogIconEnum.Exception, null);
                }
            }
            //if something went wrong in OnThreadException --> log 2 Application log
            catch (Exception inner) {
                // Any failure while notifying, logging or showing is written to the event log
                // regardless of Log2LocalEventLog. The failure's text becomes the message and the
                // original exception the inner exception, so neither is lost.
                Log.Log2LocalApplicationEventLog(new Exception(inner.ToString(), t.Exception));
            }
        }


        /// <summary>
        /// Handle error in general way
        /// </summary>
        /// <param name="ErrorMessage"></param>
        /// <remarks>This handler is not available for server part of a Primer distributed system.</remarks>
        public static void ShowError(string ErrorMessage) {
            // This overload and the next two always log in the form and use the exception icon,
            // with no title and no extra object.
            ShowError(true, ErrorMessage, null, null, DialogIconEnum.Exception, null);
        }

        /// <summary>
        /// Handle error in general way
        /// </summary>
        /// <param name="ex"></param>
        /// <remarks>This handler is not available for server part of a Primer distributed system.</remarks>
        public static void ShowError(Exception ex) {
            ShowError(true, null, ex, null, DialogIconEnum.Exception, null);
        }

        /// <summary>
        /// Handle error in general way
        /// </summary>
        /// <param name="ErrorMessage"></param>
        /// <param name="ex"></param>
        /// <remarks>This handler is not available for server part of a Primer distributed system.</remarks>
        public static void ShowError(string ErrorMessage, Exception ex) {
            ShowError(true, ErrorMessage, ex, null, DialogIconEnum.Exception, null);
        }

        /// <summary>
        /// Handle error in general way
        /// </summary>
        /// <remarks>This handler is not available for server part of a Primer distributed system.</remarks>
        public static void ShowError(bool LogInErrorForm, string ErrorMessage, Exception ex, 
                                                string title, DialogIconEnum icon, Object SomeObject) {

            try {
                // The logging flag and the new content are applied to the form before it is shown.
                errorHandlingForm.LogErrorInForm = LogInErrorForm;
                errorHandlingForm.Init(ErrorMessage, ex);
                // If the form is already open as a modal dialog, only its content is updated and
                // it is restored to a normal 422 by 120 window. ShowDialog would throw on a form
                // that is already shown.
                if (errorHandlingForm.Modal) {
                    errorHandlingForm.WindowState = FormWindowState.Normal;
                    errorHandlingForm.Width = 422;
                    errorHandlingForm.Height = 120;
                }
                else
                {
                    // Blocks the calling thread until the user closes the form.
                    errorHandlingForm.ShowDialog();
                }
            }
            catch (Exception dotNetException) {
                // Failures in the form itself fall back to a bare message box with the failure's
                // full text.
                MessageBox.Show(dotNetException.ToString());
            }
        }

        /// <summary>
        /// Must be used for errors that occur in service mode.
        /// </summary>
        /// <param name="OldErrorMessage"></param>
        public static void ShowOldError(string OldErrorMessage) {

            // Splits the text at the OLDDETAILS: marker: for "Timeout OLDDETAILS:at Proc" the
            // message becomes "Timeout " and the details become "at Proc".
            string errorMessage = string.Empty;
            string errorDetails = string.Empty;
            if (OldErrorMessage != null && Strings.CountOccurrences(OldErrorMessage, "OLDDETAILS:", false) > 0) {
                errorMessage = OldErrorMessage.Substring(0, OldErrorMessage.IndexOf("OLDDETAILS:"));
                errorDetails = OldErrorMessage.Substring(("OLDDETAILS:".Length + OldErrorMessage.IndexOf("OLDDETAILS:")));
            }
            else {
                // Without the marker, or with null, the whole text serves as both message and
                // details.
                errorMessage = OldErrorMessage;
                errorDetails = OldErrorMessage;
            }
            // Shown without logging in the form; the details travel as the message of a new
            // Exception that was never thrown.
            ShowError(false, errorMessage, new Exception(errorDetails), null,DialogIconEnum.Exception,null);
        }

        /// <summary>
        /// Tells whether the exception is a framework exception.
        /// </summary>
        public static bool IsExceptionFWException(Exception ex) {
            if (ex == null) {
                return false;
            }
            // The is test also matches subclasses of PException, unlike the exact type test in
            // IsExceptionSQLException.
            return ex is PException;
        }

        /// <summary>
        /// Error number of a framework exception, 0 if none.
        /// </summary>
        public static int ErrorNumber(PException ex) {
            if (ex == null) {
                return 0;
            }
            return ex.ErrorNumber;
        }

        /// <summary>
        /// Builds a text with the exception, its inner exceptions and their stack traces.
        /// </summary>
        public static string DumpExceptionInfo(this Exception ex) {
            if (ex == null) {
                return string.Empty;
            }
            // Layout: client date and time, error count, each exception's type and message
            // numbered from 1, then the outer stack trace and each inner one labelled with its
            // number and full type name.
            string errorText = null;
            string innerErrorText = null;
            // Counts the outer exception plus every inner one; for an exception with two nested
            // inner exceptions it ends at 3, and the entries are numbered 1, 2 and 3.
            int errorCount = 1;
            string stackTraceText = string.Empty;
            string innerStackTraceText = string.Empty;
            // An exception that was never thrown has no stack trace, and its section is left out.
            if (ex.StackTrace != null && ex.StackTrace.Length > 0) {
                stackTraceText = "Stack Trace[1]:" + Environment.NewLine + ex.StackTrace + Environment.NewLine;
            }
            errorText = Phrases.Exceptions.ERROR_TEXT_SUBST2.FormatText(new object[] { errorCount, ex.GetType().Name }) + Environment.NewLine;
            errorText += GetMessageForCustomException(ex);
            for (Exception innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException) {
                errorCount++;
                // innerErrorText starts as null; += on null yields just the newline, so the first
                // inner entry starts on a fresh line.
                innerErrorText += Environment.NewLine;
                innerErrorText = innerErrorText + Phrases.Exceptions.ERROR_TEXT_SUBST2.FormatText(new object[] { errorCount, innerException.GetType().Name }) + Environment.NewLine;
                innerErrorText += GetMessageForCustomException(innerException);
                if (innerException.StackTrace != null && innerException.StackTrace.Length > 0) {
                    innerStackTraceText = innerStackTraceText + Environment.NewLine + "Inner Stack Trace[" + errorCount.ToString() + " - " + innerException.GetType().FullName + "]:" + Environment.NewLine + innerException.StackTrace + Environment.NewLine;
                }
            }
            // The time shown is DateTime.Now on the client when the text is built, not the moment
            // the exception was thrown.
            return Phrases.Dialogs.CLIENT_DATETIME.Text() + Phrases.Dialogs.MORE_INFO_FOLLOWS_DELIMITER.Text() + DateTime.Now.ToString() + Environment.NewLine
                + Phrases.Dialogs.NUMBER_OF_ERRORS.Text() + Phrases.Dialogs.MORE_INFO_FOLLOWS_DELIMITER.Text() + errorCount.ToString() + Environment.NewLine
                + errorText + innerErrorText + stackTraceText + innerStackTraceText;
        }

        /// <summary>
        /// Builds a text with every error of a SQL exception.
        /// </summary>
        public static string GetMessageForSQLException(SqlException ex) {
            // Each SqlError becomes one line, numbered from 1; a null exception or one without
            // errors returns only a newline.
            string message = string.Empty;
            if (ex != null) {
                int errorIndex = 1;
                foreach (SqlError sqlError in ex.Errors) {
                    message = message + "SQL Error " + errorIndex.ToString() + ": ";
                    message = message + "Text = " + sqlError.Message + ", ";
                    message = message + "Number = " + sqlError.Number.ToString() + ", ";
                    message = message + "Line Number = " + sqlError.LineNumber.ToString() + ", ";
                    message = message + "Source = " + sqlError.Source + ", ";
                    message = message + "Procedure = " + sqlError.Procedure + ", ";
                    message = message + "State = " + sqlError.State.ToString() + ", ";
                    message = message + "Severity Level (Class) = " + sqlError.Class.ToString() + Environment.NewLine;
                    errorIndex++;
                }
            }
            return message + Environment.NewLine;
        }

        /// <summary>
        /// Builds the message text suited to the kind of exception.
        /// </summary>
        public static string GetMessageForCustomException(Exception ex) {
            string message = string.Empty;
            // SQL exceptions are tested first, then framework exceptions; anything else gets a
            // description line with its message, which is empty for null.
            if (IsExceptionSQLException(ex)) {
                return GetMessageForSQLException((SqlException)ex);
            }
            if (IsExceptionFWException(ex)) {
                return GetMessageForFrameworkException((PException)ex);
            }
            if (ex != null) {
                message = ex.Message;
            }
            return Phrases.Dialogs.DESCRIPTION.Text() + " = " + message + Environment.NewLine;
        }

        /// <summary>
        /// Builds the message text of a framework exception.
        /// </summary>
        public static string GetMessageForFrameworkException(PException ex) {
            string message = string.Empty;
            if (ex != null) {
                message = ex.Message;
            }
            // ErrorNumber returns 0 for null, so a null argument yields number 0 and an empty
            // description.
            return Phrases.Dialogs.ERROR_NUMBER.Text() + Phrases.Dialogs.MORE_INFO_FOLLOWS_DELIMITER.Text() + ErrorNumber(ex).ToString() + Environment.NewLine
                + Phrases.Dialogs.DESCRIPTION.Text() + Phrases.Dialogs.MORE_INFO_FOLLOWS_DELIMITER.Text() + message + Environment.NewLine;
        }

        /// <summary>
        /// Tells whether the exception is a SQL exception.
        /// </summary>
        public static bool IsExceptionSQLException(Exception ex) {
            // Compares the exact runtime type rather than using an is test.
            return ex != null && ex.GetType() == typeof(SqlException);
        }

        /// <summary>
        /// Innermost SQL exception in the chain, or null.
        /// </summary>
        public static SqlException GetLastSQLException(Exception ex) {
            if (ex == null) {
                return null;
            }
            SqlException lastSqlException = null;
            if (IsExceptionSQLException(ex)) {
                lastSqlException = (SqlException)ex;
            }
            // The whole chain is walked and each match overwrites the previous one, so the deepest
            // SqlException is returned.
            for (Exception innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException) {
                if (IsExceptionSQLException(innerException)) {
                    lastSqlException = (SqlException)innerException;
                }
            }
            return lastSqlException;
        }

        /// <summary>
        /// Outermost SQL exception in the chain, or null.
        /// </summary>
        public static SqlException GetFirstSQLException(Exception ex) {
            // Returns at the first match, checking the exception itself before walking its inner
            // chain.
            if (IsExceptionSQLException(ex)) {
                return (SqlException)ex;
            }
            if (ex != null) {
                for (Exception innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException) {
                    if (IsExceptionSQLException(innerException)) {
                        return (SqlException)innerException;
                    }
                }
            }
            return null;
        }
        #endregion Shared methods
    }
    #endregion ExceptionMethods class
}
