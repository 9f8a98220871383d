/*
 * Keeps one launcher reference for the whole process and defines the event arguments passed when
 * pages are added, selected, focused or closed and when an application action is requested.
 * ExceptionManagement.ShowException reads the launcher and marshals to the error form's thread
 * with Invoke only while it is non-null. Each argument class carries its subject plus a Cancel
 * flag that handlers can raise.
 */
#region Using

using System;
using System.Data.SqlClient;
using Primer.Common;
using System.Windows.Forms;

#endregion Using

namespace Primer.Windows
{
    #region Application class
    public static class Application {

        #region Private Members

        /// <summary>
        /// Starts null, so until something assigns Launcher, error dialogs are shown on whichever
        /// thread raised them.
        /// </summary>
        private static Primer.Windows.Launcher.ILauncher launcher = null;           
        #endregion Private Members


        #region Public attributes

        /// <summary>
        /// The setter stores any value without checks; assigning null makes ShowException call the
        /// form directly again.
        /// </summary>
        public static Primer.Windows.Launcher.ILauncher Launcher {
            get { return launcher; }
            set { launcher = value; }
        }
        #endregion Public attributes


        /// <summary>
        /// Abstract, so only the four page subclasses below are created; they add nothing but a
        /// constructor, so handlers tell page events apart by their type.
        /// </summary>
        [Serializable]
        public abstract class PageEventArgs : EventArgs {
            private Control userControl;
            private bool cancel;
            public PageEventArgs(Control control) {
                this.userControl = control;
            }
        
            public virtual Control Control {
                get {
                    return this.userControl;
                }
            }
            /// <summary>
            /// Cancel latches: once any handler sets it to true, later handlers cannot reset it to
            /// false.
            /// </summary>
            public virtual bool Cancel 
            {
                get {
                    return this.cancel;
                }
                set {
                    // For example, setting true and then false leaves the flag true, because the
                    // second set finds it already true and is ignored.
                    if (!this.cancel) {
                        this.cancel = value;
                    }
                }
            }
        }
        [Serializable]
        public class PageCloseEventArgs : PageEventArgs {
            public PageCloseEventArgs(Control control) : base(control) {
            }
        }
        [Serializable]
        public class PageFocusEventArgs : PageEventArgs {
            public PageFocusEventArgs(Control control) : base(control) {
            }
        }
        [Serializable]
        public class PageSelectedEventArgs : PageEventArgs {
            public PageSelectedEventArgs(Control control) : base(control) {
            }
        }
        [Serializable]
        public class PageAddedEventArgs : PageEventArgs {
            public PageAddedEventArgs(Control control) : base(control) {
            }
        }
                
        [Serializable]
        public class ApplicationEventArgs : EventArgs {
            private string action;
            private bool cancel;
            /// <summary>
            /// The action text is stored as given, null included; nothing here checks it against a
            /// fixed set of actions.
            /// </summary>
            public ApplicationEventArgs(string action) {
                this.action = action;
            }
            public virtual string Action 
            {
                get {
                    return this.action;
                }
            }
            /// <summary>
            /// Same latch as PageEventArgs.Cancel: true cannot be turned back to false.
            /// </summary>
            public virtual bool Cancel 
            {
                get {
                    return this.cancel;
                }
                set {
                    if (!this.cancel) {
                        this.cancel = value;
                    }
                }
            }
        }


    }
    #endregion Application class
}
