using System;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// The start arguments of the application, handed to <see cref="IAction.Action"/>.
    /// </summary>
    public class StartUpEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Instantiates a StartUpEventArgs.
        /// </summary>
        /// <param name="firstInstance">True for the arguments this instance started with, false for those a second instance passed on.</param>
        /// <param name="args">The start arguments.</param>
        public StartUpEventArgs(bool firstInstance, string[] args)
        {
            this.firstInstance = firstInstance;
            this.args = args;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// True for the arguments this instance started with, false for those a second instance passed on.
        /// </summary>
        public bool FirstInstance
        {
            get { return firstInstance; }
        }

        /// <summary>
        /// The start arguments.
        /// </summary>
        public string[] Args
        {
            get { return args; }
        }
        #endregion

        #region Private properties
        private readonly bool firstInstance;
        private readonly string[] args;
        #endregion
    }
}
