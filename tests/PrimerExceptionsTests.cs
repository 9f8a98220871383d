/*
 * Builds a three-level exception chain: an outer InvalidOperationException, a middle PException
 * with number 42 and an inner ArgumentException, each actually thrown. The tests check it against
 * the text dump, the error form raised by ShowError and by the global handlers, and the
 * Application event log entry. ShowAndRead drives each modal form by pressing its details button
 * and reading its message label and details box. Tests that replace the static
 * ExceptionManagementForm or the ExceptionMethods flags restore them in finally blocks, because
 * they are process-wide.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Primer.Common;
using Primer.Exceptions;
using Primer.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exception dumps, the exception form and the event log entry of an unhandled exception.
    /// </summary>
    public class PrimerExceptionsTests
    {
        private static Exception Thrown(Func<Exception> make)
        {
            try
            {
                // Throwing and catching gives the exception a stack trace, which the dump's stack
                // trace sections print.
                throw make();
            }
            catch (Exception e)
            {
                return e;
            }
        }

        private static Exception Chain()
        {
            return Thrown(() => new InvalidOperationException("outer",
                new PException(42, "middle", Thrown(() => new ArgumentException("inner")))));
        }

        [Fact]
        public void DumpListsTheChainWithTheErrorNumber()
        {
            // The dump numbers the chain from the outermost exception (1) to the innermost (3).
            // PException adds its error number and writes "Description:" where the others write
            // "Description =".
            string dump = Chain().DumpExceptionInfo();

            Assert.Contains("Number of Exceptions: 3", dump);
            Assert.Contains("Exception 1: (InvalidOperationException)" + Environment.NewLine + "Description = outer", dump);
            Assert.Contains("Exception 2: (PException)" + Environment.NewLine + "Error number: 42" + Environment.NewLine + "Description: middle", dump);
            Assert.Contains("Exception 3: (ArgumentException)" + Environment.NewLine + "Description = inner", dump);
            Assert.Contains("Stack Trace[1]:", dump);
            // The inner trace header names both the index and the full type name.
            Assert.Contains("Inner Stack Trace[3 - System.ArgumentException]:", dump);
        }

        /// <summary>
        /// Runs show, which shows the form modally, and gives the message and the details it
        /// shows on demand.
        /// </summary>
        private static string[] ShowAndRead(Action show)
        {
            string[] shown = null;
            Ui.Modal(show, DialogResult.OK, form =>
            {
                ((Button)form.Controls["detailsButton"]).PerformClick();
                Control details = form.Controls["detailsTextBox"];
                shown = new[] { form.Controls["messageLabel"].Text, details.Visible ? details.Text : null };
            });
            return shown;
        }

        [Fact]
        public void ShowErrorShowsTheExceptionInTheForm()
        {
            string[] shown = ShowAndRead(() => ExceptionMethods.ShowError("Saving failed", Chain()));

            Assert.Equal("Saving failed", shown[0]);
            Assert.Contains("Error number: 42", shown[1]);
        }

        [Fact]
        public void UnhandledExceptionIsShownInTheManagementForm()
        {
            // The form is static, so it is saved here and restored in finally.
            PrimerExceptionForm saved = ExceptionManagement.ExceptionManagementForm;
            try
            {
                ExceptionManagement.ExceptionManagementForm = new PrimerExceptionForm();
                string[] shown = ShowAndRead(() => ExceptionManagement.GlobalExceptionHandler(this, new ThreadExceptionEventArgs(Chain())));

                // The message is the localized unhandled-exception phrase, and the details still
                // reach the innermost exception.
                Assert.Equal(Primer.Common.Globalization.Language.Phrases.Dialogs.UNHANDLED_EXCEPTION.Text(), shown[0]);
                Assert.Contains("Description = inner", shown[1]);
            }
            finally
            {
                ExceptionManagement.ExceptionManagementForm.Dispose();
                ExceptionManagement.ExceptionManagementForm = saved;
            }
        }

        [Fact]
        public void DisposedManagementFormIsReplacedForAnUnhandledException()
        {
            PrimerExceptionForm saved = ExceptionManagement.ExceptionManagementForm;
            try
            {
                ExceptionManagement.ExceptionManagementForm = new PrimerExceptionForm();
                // The handler is given a form that is already disposed, yet a form is still shown,
                // so a fresh one takes its place; finally then disposes whichever form is set.
                ExceptionManagement.ExceptionManagementForm.Dispose();
                string[] shown = ShowAndRead(() => ExceptionManagement.CurrentDomain_UnhandledException(this,
                    new UnhandledExceptionEventArgs(new InvalidOperationException("Saving order 4711 failed"), false)));

                Assert.Contains("Description = Saving order 4711 failed", shown[1]);
            }
            finally
            {
                ExceptionManagement.ExceptionManagementForm.Dispose();
                ExceptionManagement.ExceptionManagementForm = saved;
            }
        }

        [Fact]
        public void ShowOldErrorSplitsMessageAndDetails()
        {
            string[] shown = ShowAndRead(() => ExceptionMethods.ShowOldError("Bad OLDDETAILS:server said no"));

            // Text before "OLDDETAILS:" becomes the message, trailing space kept, and the text
            // after it becomes the description.
            Assert.Equal("Bad ", shown[0]);
            Assert.Contains("Description = server said no", shown[1]);
        }

        [Fact]
        public void UnhandledExceptionIsLoggedToTheApplicationEventLog()
        {
            bool showErrors = ExceptionMethods.ShowErrors;
            bool log2LocalEventLog = ExceptionMethods.Log2LocalEventLog;
            // A unique marker lets Single find this test's entry among everything already in the
            // Application log.
            string marker = Guid.NewGuid().ToString();
            try
            {
                ExceptionMethods.ShowErrors = false;
                ExceptionMethods.Log2LocalEventLog = true;
                // With ShowErrors off and Log2LocalEventLog on, no window is expected, and an
                // Error entry under Log.EVENTLOG_SOURCE is written.
                Assert.Null(Ui.Modal(() => ExceptionMethods.OnThreadException(this, new ThreadExceptionEventArgs(new PException(7, marker)))));
            }
            finally
            {
                ExceptionMethods.ShowErrors = showErrors;
                ExceptionMethods.Log2LocalEventLog = log2LocalEventLog;
            }

            using (EventLog log = new EventLog("Application"))
            {
                EventLogEntry entry = log.Entries.Cast<EventLogEntry>().Single(e => e.Message.Contains(marker));
                Assert.Equal(Log.EVENTLOG_SOURCE, entry.Source);
                Assert.Equal(EventLogEntryType.Error, entry.EntryType);
                Assert.Contains("Error number: 7", entry.Message);
            }
        }
    }
}
