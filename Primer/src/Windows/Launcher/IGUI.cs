using System;
using System.Windows.Forms;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// The GUI Adaptor interface
    /// </summary>
    /// <remarks>
    /// Provides windows with consistent behaviour, settings and context menus features
    /// <para>For proper GUI code separation, override this class if you require additional GUI behaviour</para>
    /// </remarks>
    public interface IGUI: IInit
    {
        /// <summary>
        /// Sets the window icon from an Icon object.
        /// </summary>
        void Icon(System.Drawing.Icon Icon);
        /// <summary>
        /// Sets the window icon from imageList at imageIndex; the index must be valid for that
        /// list.
        /// </summary>
        void Icon(ImageList ImageList, int imageIndex);

        //GUI Methods
        bool IsActiveControl(object sender);

        /// <summary>
        /// Window title text.
        /// </summary>
        string Title
        {
            get; set;
        }

        /// <summary>
        /// Read-only here, so callers cannot enable or disable the window through this interface.
        /// </summary>
        bool Enabled
        {
            get;
        }

        bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Menu, Pages and DockablePages are get-only; content changes go through the returned
        /// objects.
        /// </summary>
        IMenu Menu
        {
            get;
        }

        IPages Pages
        {
            get;
        }

        IDockablePages DockablePages
        {
            get;
        }

        /// <summary>
        /// Status bar shown by this GUI.
        /// </summary>
        Primer.Windows.Controls.StatusBars.StatusBar StatusBar
        {
            get;
        }

        /// <summary>
        /// The underlying Windows Forms form; settable, so callers can replace the form the adaptor
        /// wraps.
        /// </summary>
        System.Windows.Forms.Form Form
        {
            get; set;
        }

        /// <summary>
        /// About box shown for this GUI.
        /// </summary>
        Primer.Windows.Launcher.Forms.IAboutForm AboutForm
        {
            get;
        }

        /// <summary>
        /// The Invoke method calls the specified delegate in the context of 
        /// the thread that created the window.
        /// </summary>
        object Invoke(Delegate someMethod);

        /// <summary>
        /// The Invoke method calls the specified delegate in the context of 
        /// the thread that created the window.
        /// </summary>
        object Invoke(Delegate someMethod, Object[] args);

        /// <summary>
        /// The InvokeRequired property returns true if the calling thread is 
        /// not the window's own thread.
        /// If InvokeRequired returns true, your code must consider 
        /// marshaling the call.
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
        bool InvokeRequired
        {
            // Check before touching controls from a worker thread; when true, route the call
            // through Invoke.
            get;
        }

        /// <summary>
        /// Background image of the window; null means none.
        /// </summary>
        System.Drawing.Image BackgroundImage { get; set; }
    }
}
