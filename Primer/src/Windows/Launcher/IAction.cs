using System;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for IAction.
	/// </summary>
    public interface IAction
    {
        /// <summary>
        /// The GUI adaptor uses IMenuItem to call InvokeRequired if required.
        /// If the object requires the calling thread to be the same as the Presenter thread,
        /// then it should call the IMenuItem.InvokeRequired method.
        /// <code>
        /// public void Action(object sender, System.EventArgs e)
        /// {
        ///     if(((IMenuItem) sender).OwnerGUI.InvokeRequired)
        ///     { 
        ///         ((IMenuItem) sender).OwnerGUI.Invoke(new EventHandler(Action), new object[] { sender, e}); 
        ///         return; 
        ///     } 
        ///     ... Do work 
        /// }
        /// </code>
        /// </summary>
        void Action(object sender, System.EventArgs e);
    }
}
