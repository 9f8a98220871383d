using System;
using System.Collections.Generic;
using Crownwood.Magic.Controls;
using Primer.Windows.Launcher.Forms;
using Primer.Common;
using System.Drawing;
using System.IO;
using Primer.Exceptions;
using System.Windows.Forms;
using Phrases = Primer.Common.Globalization.Language.Phrases;


namespace Primer.Windows.Launcher
{
    /// <summary>
    /// The native GUI of the Launcher Framework.
    /// </summary>
    public sealed class GUI: IGUI, IInit
    {
        #region Constructors

        /// <summary>
        /// Empty constructor- sets up the interface towards the XML configuration file.
        /// </summary>
        public GUI()
        {
            // The file name is set before anything reads Settings, so later reads such as
            // Settings.GUIEnabled come from this file.
            Settings.ConfigurationFileName = "Launcher.xml";
            aboutFormHandler = new AboutFormHandler();
        }

        #endregion

        #region Main

        /// <summary>
        /// Called by the <see cref="Application.Init(ApplicationState.Launcher)"/> method. Should never be called directly.
        /// </summary>
        /// <param name="o">An <see cref="ILauncher"/> interface.</param>
        public void Init(Object o)
        {
            // The cast throws InvalidCastException when the argument is not an ILauncher, and a
            // null argument leaves launcher null, which MenuHandler.Init later relies on.
            launcher = (ILauncher)o;
            ReadConfig();
        }

        /// <summary>
        /// Reads the configuration file for the launcher.
        /// </summary>
        private void ReadConfig()
        {
            // This only seeds the flag; assigning Form later overrides it to true.
            GUIEnabledBoolean = Settings.GUIEnabled;

            // Visual Styles
            // -------------
            string manifestFileName = "Launcher.exe.manifest";
            // The path is relative, so the check runs against the current working directory, not
            // necessarily the executable's folder; a missing file only logs a warning and startup
            // continues.
            if (!File.Exists(manifestFileName))
            {
                Log.Warning("The manifest file for this application is missing. VisualStyles will not be enabled. This will affect controls with FlatStyle set to System. Also, balloon tooltips will not work for controls supervised by the ControlValidator. Missing manifest file name = " + manifestFileName);
            }
        }

        #endregion

        #region Private variables

        private ILauncher launcher;

        private LauncherBaseForm launcherBaseForm;

        private Boolean GUIEnabledBoolean = false;
        private IPages pagesHandler = null;
        private IDockablePages dockablePagesHandler = null;
        private MenuHandler menuHandler = null;
        private IAboutForm aboutFormHandler = null;

        #endregion

        /// <summary>
        /// Returns an interface for adding and removing pages to the main form of the application.
        /// </summary>
        public IPages Pages
        {
            get
            {
                if (GUIEnabledBoolean)
                {
                    return pagesHandler;
                }
                else
                {
                    // Access before a form has been assigned throws, because GUIEnabledBoolean
                    // starts out as the configured value and is only forced to true by the Form
                    // setter.
                    throw new PException("Configuration error, the native GUI of the application is disabled in the configuration file (<Enabled>false</Enabled>), access to GUI methods are therefore not available.");
                }
            }
        }

        /// <summary>
        /// Returns an interface for adding and removing dockable pages to the main form of the application.
        /// </summary>
        public IDockablePages DockablePages
        {
            get
            {
                if (GUIEnabledBoolean)
                {
                    return dockablePagesHandler;
                }
                else
                {
                    throw new PException("Configuration error, the native GUI of the application is disabled in the configuration file (<Enabled>false</Enabled>), access to GUI methods are therefore not available.");
                }
            }
        }

        /// <summary>
        /// Returns an interface for adding and removing pages to the menus of the main form of the application.
        /// </summary>
        public IMenu Menu
        {
            get
            {
                if (GUIEnabledBoolean)
                {
                    return menuHandler;
                }
                else
                {
                    throw new PException("Configuration error, the native GUI of the application is disabled in the configuration file (<Enabled>false</Enabled>), access to GUI methods are therefore not available.");
                }
            }
        }

        /// <summary>
        /// Invokes a delegate on the thread of the main form.
        /// </summary>
        public object Invoke(Delegate SomeMethod)
        {
            // Throws NullReferenceException if no form has been assigned yet; unlike
            // InvokeRequired there is no null guard here.
            return launcherBaseForm.Invoke(SomeMethod);
        }

        /// <summary>
        /// Invokes a delegate with arguments on the thread of the main form.
        /// </summary>
        public object Invoke(Delegate SomeMethod, object[] args)
        {
            return launcherBaseForm.Invoke(SomeMethod, args);
        }

        /// <summary>
        /// Returns true if calls to the main form must be made through Invoke.
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                // With no form there is no UI thread to marshal to, so callers are told to call
                // directly.
                if (launcherBaseForm == null)
                {
                    return false;
                }
                else
                {
                    return launcherBaseForm.InvokeRequired;
                }
            }
        }

        /// <summary>
        /// Returns true if the native GUI has been enabled by the configuration file (XML).
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                return GUIEnabledBoolean;
            }
        }


        /// <summary>
        /// Gets or sets the title of the main form.
        /// </summary>
        public String Title
        {
            get
            {
                // Enabled can come from configuration before any form exists, so the form is
                // checked for null, as in the setter below.
                if (Enabled && launcherBaseForm != null)
                {
                    return launcherBaseForm.Text;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                if (Enabled && launcherBaseForm != null)
                {
                    launcherBaseForm.Text = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the main form.
        /// </summary>
        public Boolean Visible
        {
            get
            {
                // No Enabled or null check; requires the Form setter to have run.
                return launcherBaseForm.Visible;
            }
            set
            {
                launcherBaseForm.Visible = value;
            }
        }

        /// <summary>
        /// Adds a new menu to the main form.
        /// </summary>
        /// <param name="title">The title of the menu.</param>
        public void NewMenu(String title)
        {
            launcherBaseForm.NewMenuCommand(title);
        }

        /// <summary>
        /// Adds a new menu to the main form.
        /// </summary>
        /// <param name="title">The title of the menu.</param>
        /// <param name="TheEventHandlerThatHandlesTheMenuClickedEvent">The eventhandler that will handle the clicked event of the menu.</param>
        public void NewMenu(String title, EventHandler TheEventHandlerThatHandlesTheMenuClickedEvent)
        {
            launcherBaseForm.NewMenuCommand(title, TheEventHandlerThatHandlesTheMenuClickedEvent);
        }

        /// <summary>
        /// Returns the handle of the status bar. 
        /// </summary>
        public Primer.Windows.Controls.StatusBars.StatusBar StatusBar
        {
            get
            {
                if (Enabled)
                {
                    return launcherBaseForm.statusBar;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the handle of the Form.
        /// </summary>
        public Form Form
        {
            get
            {
                if (Enabled)
                {
                    return launcherBaseForm;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                launcherBaseForm = (LauncherBaseForm)value;
                // Setting a form forces the GUI on even when the configuration file has it
                // disabled, which unlocks Pages, DockablePages, Menu and the other Enabled checks.
                GUIEnabledBoolean = true; // Inform the GUI that there is a form

                // Set up the interface for controlling the pages
                // ----------------------------------------------
                dockablePagesHandler = new DockablePagesHandler();
                // Both page handlers read Application.Launcher.GUI.Form in their constructors, so
                // they must be created after launcherBaseForm and GUIEnabledBoolean are set;
                // otherwise Form returns null and they hold no form.
                pagesHandler = new PagesHandler();

                // Set up the interface for adding and controlling menues
                // ------------------------------------------------------
                menuHandler = new MenuHandler();
                // MenuHandler.Init builds the default menus through launcher.GUI.Menu, which only
                // returns this handler once menuHandler is assigned and GUIEnabledBoolean is true,
                // so the assignment has to come before Init.
                menuHandler.Init(launcher, launcherBaseForm);
            }
        }

        /// <summary>
        /// This method will change the icon the application
        /// to an image of the image list.
        /// </summary>
        public void Icon(ImageList imageList, int imageIndex)
        {
            // Goes through the global Application.Launcher rather than this instance, and has no
            // Enabled check, so a disabled GUI passes a null form to ChangeIcon.
            FormMethods.ChangeIcon((LauncherBaseForm)Application.Launcher.GUI.Form, imageList, imageIndex);
        }

        /// <summary>
        /// This method will change the icon the application,
        /// and show it on the taskbar.
        /// </summary>
        public void Icon(Icon icon)
        {
            if (Enabled)
            {
                ((LauncherBaseForm)Application.Launcher.GUI.Form).Icon = icon;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Drawing.Image"/> that is displayed on the background of the launcher form.
        /// </summary>
        public Image BackgroundImage
        {
            get
            {
                return launcherBaseForm.BackGroundPicture;
            }
            set
            {
                launcherBaseForm.BackGroundPicture = value;
            }
        }

        /// <summary>
        /// Returns a class for handling the About form.
        /// </summary>
        public IAboutForm AboutForm
        {
            get
            {
                return aboutFormHandler;
            }
        }

        /// <summary>
        /// Returns true if the ActiveControl or its children is the active control of the MainForm.
        /// </summary>
        /// <param name="sender">The control to check.</param>
        public bool IsActiveControl(object sender)
        {
            // Only a TabbedGroups host is considered; a control focused anywhere else on the form
            // always yields false, even when it is the sender.
            if (Enabled && launcherBaseForm.ActiveControl is Crownwood.Magic.Controls.TabbedGroups &&
                ((TabbedGroups)launcherBaseForm.ActiveControl).ActiveControl == sender)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Handlers

        internal sealed class AboutFormHandler : IAboutForm
        {
            #region Private fields

            private Form aboutForm;

            #endregion

            #region IAboutForm Members

            public Form Form
            {
                get
                {
                    // The default About form is created lazily on first access and then reused, so
                    // every later call returns the same instance until the setter replaces it.
                    if (aboutForm == null)
                    {
                        aboutForm = new AboutForm();
                        return aboutForm;
                    }
                    else
                    {
                        return aboutForm;
                    }
                }
                set
                {
                    aboutForm = value;
                }
            }

            public void ShowAboutForm(bool modal)
            {
                try
                {
                    // Matches only a direct subclass of AboutForm; a class two levels down is
                    // neither this case nor the exact-type case below, so Init is not called for
                    // it.
                    if (Form.GetType().BaseType == typeof(AboutForm))
                    {
                        // If the About Form has been derived from the base class, then we need to re-initiate the application information spanning
                        // this of any values the derived class has changed in the base class.
                        ((AboutForm)Form).Init();
                    }

                    // Exactly one of these two checks can be true, so Init runs at most once per
                    // call.
                    if (Form.GetType() == typeof(AboutForm))
                    {
                        // This is a special treatment to the Primer Aboutform. If this form is used, then this specific form can btw.
                        // be set by the ImagePath property if a dialog is shown. Therefore, we need to init the application information again, right before the
                        // dialog is presented to the user. It is in this Init() method that the image is set in place of the standard image.
                        ((AboutForm)Form).Init();
                    }

                    if (modal)
                    {
                        // When the GUI is disabled, no owner is passed, so the dialog is shown
                        // without being parented to the main form.
                        if (Application.Launcher.GUI.Enabled == true)
                        {
                            Form.ShowDialog(Application.Launcher.GUI.Form);
                        }
                        else
                        {
                            Form.ShowDialog();
                        }
                    }
                    else
                    {
                        Form.Show();
                    }
                }
                catch (Exception Ex)
                {
                    // Any failure while showing the form is reported through the exception dialog
                    // and not rethrown, so callers never see it.
                    Application.Launcher.Exceptions.Show(Phrases.Dialogs.UNHANDLED_EXCEPTION.Text(), Ex);
                }
            }

            public String ImagePath
            {
                get
                {
                    // Compares the exact type, so even a subclass of AboutForm returns an empty
                    // path here.
                    if (Form.GetType() == typeof(AboutForm))
                    {
                        // We are only able to set the image path if the AboutForm is derived directly from the primer AboutForm.
                        return ((AboutForm)Form).ImagePath;
                    }
                    else
                    {
                        // If the application uses a different form, then this form is itself responsible for loading the correct image.
                        return String.Empty;
                    }
                }
                set
                {
                    if (Form.GetType() == typeof(AboutForm))
                    {
                        // We are only able to set the image path if the AboutForm is derived directly from the primer AboutForm.
                        ((AboutForm)Form).ImagePath = value;
                    }
                    else
                    {
                        // If the application uses a different form, then this form is itself responsible for loading the correct image.
                        throw new ArgumentException("This property can not be set if the About form is not the original About form of the application.");
                    }
                }
            }

            public Image Image
            {
                get
                {
                    if (Form.GetType() == typeof(AboutForm))
                    {
                        return ((AboutForm)Form).TopPictureBox.Image;
                    }
                    else
                    {
                        // If the application uses a different form, then this form is itself responsible for loading the correct image.
                        return null;
                    }
                }
                set
                {
                    // A non-default form silently ignores the assignment, whereas ImagePath throws
                    // in the same case.
                    if (Form.GetType() == typeof(AboutForm))
                    {
                        ((AboutForm)Form).TopPictureBox.Image = value;
                    }
                }
            }

            #endregion
        }

        internal sealed class MenuHandler : IMenu
        {
            #region Private fields

            private LauncherBaseForm mainForm;
            private ILauncher launcher;
            private IDefaultMenuItems defaultMenuItems;

            #endregion

            #region Constructor

            public MenuHandler()
            {
            }

            #endregion

            #region Internal methods

            internal void Init(ILauncher launcher, LauncherBaseForm mainForm)
            {
                this.launcher = launcher;
                this.mainForm = mainForm;
                // Creating the handler immediately adds the default menus to mainForm, so mainForm
                // must be assigned before this line.
                defaultMenuItems = new DefaultMenuItemsHandler(launcher);
            }

            #endregion

            #region IMenu Members

            public void Add(IMenuItem menuItem)
            {
                mainForm.AddMenu(menuItem);
            }

            public void Add(IMenuItem menuItem, EventHandler theEventHandlerThatHandlesTheMenuClickedEvent)
            {
                mainForm.AddMenu(menuItem, theEventHandlerThatHandlesTheMenuClickedEvent);
            }

            public void Add(IMenuItem menuItem, IMenuItem parentMenuItem)
            {
                mainForm.AddMenu(menuItem, parentMenuItem);
            }

            public void Add(IMenuItem menuItem, IMenuItem parentMenuItem, ImageList imageList, int imageIndex)
            {
                mainForm.AddMenu(menuItem, parentMenuItem, imageList, imageIndex);
            }

            public void Add(IMenuItem menuItem, IMenuItem parentMenuItem, EventHandler theEventHandlerThatHandlesTheMenuClickedEvent)
            {
                mainForm.AddMenu(menuItem, theEventHandlerThatHandlesTheMenuClickedEvent, parentMenuItem);
                // Adding a child with a handler also shows the parent, so a parent hidden earlier,
                // such as View, becomes visible once an item is added to it. The overloads without
                // a handler leave visibility unchanged.
                launcher.GUI.Menu.SetVisible(parentMenuItem, true);
            }

            public void Add(IMenuItem menuItem, IMenuItem parentMenuItem, EventHandler TheEventHandlerThatHandlesTheMenuClickedEvent, ImageList imageList, int imageIndex)
            {
                mainForm.AddMenu(menuItem, TheEventHandlerThatHandlesTheMenuClickedEvent, parentMenuItem, imageList, imageIndex);
                launcher.GUI.Menu.SetVisible(parentMenuItem, true);
            }

            public String GetTitle(IMenuItem menuItem)
            {
                return mainForm.GetMenuTitle(menuItem);
            }

            /// <summary>
            /// Sets the title of a menu.
            /// </summary>
            /// <param name="menuItem">The menu item to change the title on.</param>
            /// <param name="title">The new title of the menu item.</param>
            public void SetTitle(IMenuItem menuItem, String title)
            {
                mainForm.SetMenuTitle(menuItem, title);
            }

            public void Remove(IMenuItem menuItem)
            {
                mainForm.RemoveMenu(menuItem);
            }

            public Boolean IsChecked(IMenuItem menuItem)
            {
                return mainForm.GetMenuIsChecked(menuItem);
            }

            public void SetChecked(IMenuItem menuItem, Boolean isChecked)
            {
                mainForm.SetMenuIsChecked(menuItem, isChecked);
            }

            public IDefaultMenuItems DefaultMenuItems
            {
                get
                {
                    return defaultMenuItems;
                }
            }

            public int Count()
            {
                return mainForm.MenuCount();
            }

            public Boolean IsVisible(IMenuItem menuItem)
            {
                return mainForm.GetMenuIsVisible(menuItem);
            }

            public void SetVisible(IMenuItem menuItem, Boolean Visible)
            {
                mainForm.SetMenuIsVisible(menuItem, Visible);
            }

            public Boolean Exists(IMenuItem menuItem)
            {
                return mainForm.ExistsMenu(menuItem);
            }

            /// <summary>
            /// Returns a read-only collection of the menu items in the menu.
            /// </summary>
            public ICollection<IMenuItem> MenuControls
            {
                get
                {
                    return mainForm.GetMenuControls();
                }
            }

            #endregion

            #region Internal classes

            private sealed class DefaultMenuItemsHandler : IDefaultMenuItems
            {
                /// <param name="launcher">A reference to the ILauncher.</param>
                public DefaultMenuItemsHandler(ILauncher launcher)
                {
                    this.launcher = launcher;
                    AddPilotMenus();
                }

                private void AddPilotMenus()
                {
                    // These indexes are positional: 0 Stop, 1 Printer, 2 UserAccess, 3 Info, 4
                    // ShutDown, 5 and 6 Windows, 7 Network. Reordering the Add calls changes the
                    // icon shown for every item below.
                    imageList = new ImageList();
                    imageList.Images.Add(Drawing.Icons.Icon16x16.Stop);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.Printer);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.UserAccess);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.Info);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.ShutDown);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.Windows);
                    imageList.Images.Add(Drawing.Icons.Icon16x16.Windows);
                    imageList.Images.Add(Drawing.Icons.Icon32x32.Network);

                    IMenuItem separator = new MenuItem(MENUSEPARATOR);
                    archiveMenuItem = new MenuItem(Phrases.Labels.MNU_ARCHIVE.Text());
                    printMenuItem = new MenuItem(Phrases.Labels.MNU_PRINT.Text());
                    logOnAsMenuItem = new MenuItem(Phrases.Labels.MNU_LOGIN_AS.Text());
                    quitMenuItem = new MenuItem(Phrases.Labels.MNU_QUIT.Text(), Shortcut.AltF4);
                    helpMenuItem = new MenuItem(Phrases.Labels.MNU_HELP.Text());
                    aboutMenuItem = new MenuItem(Phrases.Labels.MNU_ABOUT.Text(), Shortcut.F1);
                    viewMenuItem = new MenuItem(Phrases.Labels.MNU_VIEW.Text());
                    windowMenuItem = new MenuItem(Phrases.Labels.MNU_WINDOWS.Text());
                    showLastErrorMenuItem = new MenuItem(Phrases.Labels.MNU_SHOWLASTERROR.Text());
                    fontMenuItem = new MenuItem(Phrases.Labels.MNU_FONT.Text());

                    // Parents must be added before their children, because the child Add calls
                    // refer to them by item.
                    launcher.GUI.Menu.Add(archiveMenuItem);
                    {
                        launcher.GUI.Menu.Add(logOnAsMenuItem, archiveMenuItem, OnLogOnAsMenuItem_Click, imageList, 2);
                        launcher.GUI.Menu.Add(separator, archiveMenuItem);
                        launcher.GUI.Menu.Add(printMenuItem, archiveMenuItem, OnPrintMenuItem_Click, imageList, 1);
                        // Index 7 is the 32x32 Network image in this list of mostly 16x16 icons.
                        launcher.GUI.Menu.Add(fontMenuItem, archiveMenuItem, OnFontMenuItem_Click, imageList, 7);
                        launcher.GUI.Menu.Add(quitMenuItem, archiveMenuItem, OnQuitMenuItem_Click, imageList, 4);
                    }

                    launcher.GUI.Menu.Add(helpMenuItem);
                    {
                        launcher.GUI.Menu.Add(aboutMenuItem, helpMenuItem, OnAboutMenuItem_Click, imageList, 3);
                    }
                    launcher.GUI.Menu.Add(windowMenuItem);
                    // Window and View are created hidden so modules can find them through
                    // DefaultMenuItems; adding a child with a handler makes the parent visible
                    // again.
                    launcher.GUI.Menu.SetVisible(windowMenuItem, false);

                    launcher.GUI.Menu.Add(viewMenuItem);
                    launcher.GUI.Menu.SetVisible(viewMenuItem, false);
                    {
                        launcher.GUI.Menu.Add(showLastErrorMenuItem, viewMenuItem, OnShowLastError_Click, imageList, 0);
                        // Show Last Error is hidden even though its parent was just made visible
                        // again by adding it with a handler.
                        launcher.GUI.Menu.SetVisible(showLastErrorMenuItem, false);
                    }
                }

                private void OnPrintMenuItem_Click(object sender, EventArgs e)
                {
                    Primer.Common.ControlMethods.Print(Application.Launcher.GUI.Form, true);
                }

                private void OnAboutMenuItem_Click(object sender, EventArgs e)
                {
                    Application.Launcher.GUI.AboutForm.ShowAboutForm(true);
                }

                private void OnFontMenuItem_Click(object sender, EventArgs e)
                {
                    using (FontDialog fd = new FontDialog())
                    {
                        // A dialog cancelled by the user leaves the font unchanged.
                        if (fd.ShowDialog(launcher.GUI.Form) == DialogResult.OK)
                        {
                            Windows.Controls.Settings.Font = fd.Font;
                        }
                    }
                }

                private void OnShowLastError_Click(object sender, EventArgs e)
                {
                    Application.Launcher.Exceptions.ShowLastError();
                }

                private void OnLogOnAsMenuItem_Click(object sender, EventArgs e)
                {
                    Application.Launcher.UserManager.Login();
                }

                private void OnQuitMenuItem_Click(object sender, EventArgs e)
                {
                    try
                    {
                        Application.Launcher.Quit();
                    }
                    catch
                    {
                        // If Quit throws, the process is ended with exit code 0 anyway, so the
                        // failure is not reported.
                        System.Environment.Exit(0);
                    }
                }

                #region Private fields

                private ImageList imageList;
                private ILauncher launcher;

                private IMenuItem archiveMenuItem;
                private IMenuItem printMenuItem;
                private IMenuItem logOnAsMenuItem;
                private IMenuItem quitMenuItem;
                private IMenuItem helpMenuItem;
                private IMenuItem aboutMenuItem;
                private IMenuItem viewMenuItem;
                private IMenuItem windowMenuItem;
                /// <summary>
                /// Never assigned in this class, so the Language property always returns null.
                /// </summary>
                private IMenuItem languageMenuItem;
                private IMenuItem showLastErrorMenuItem;
                private IMenuItem fontMenuItem;

                #endregion

                /// <summary>
                /// About menu item.
                /// </summary>
                public IMenuItem About { get { return aboutMenuItem; } }
                /// <summary>
                /// Archive menu item.
                /// </summary>
                public IMenuItem Archive { get { return archiveMenuItem; } }
                /// <summary>
                /// Print menu item.
                /// </summary>
                public IMenuItem Print { get { return printMenuItem; } }
                /// <summary>
                /// Help menu item.
                /// </summary>
                public IMenuItem Help { get { return helpMenuItem; } }
                /// <summary>
                /// LogOnAs menu item.
                /// </summary>
                public IMenuItem LogOnAs { get { return logOnAsMenuItem; } }
                /// <summary>
                /// Quit menu item.
                /// </summary>
                public IMenuItem Quit { get { return quitMenuItem; } }
                /// <summary>
                /// View menu item.
                /// </summary>
                public IMenuItem View { get { return viewMenuItem; } }
                /// <summary>
                /// Window menu item.
                /// </summary>
                public IMenuItem Window { get { return windowMenuItem; } }
                /// <summary>
                /// Language menu item.
                /// </summary>
                public IMenuItem Language { get { return languageMenuItem; } }
                /// <summary>
                /// Last error menu item.
                /// </summary>
                public IMenuItem LastError { get { return showLastErrorMenuItem; } }
                /// <summary>
                /// Change font menu item.
                /// </summary>
                public IMenuItem Font { get { return fontMenuItem; } }

                #region Private members

                private const String MENUSEPARATOR = "-";

                #endregion
            }

            #endregion
        }

        #region Internal classes

        private sealed class PagesHandler : IPages
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public PagesHandler()
            {
                // Takes the form from the global launcher at construction time; assigning a
                // different Form later creates a new handler, but earlier references still point
                // to the old form.
                launcherBaseForm = (LauncherBaseForm)Application.Launcher.GUI.Form;
            }

            public void Add(UserControl userControl, string title)
            {
                // Defaults: no image (null list, index 0), the current leaf, vertical split.
                launcherBaseForm.AddUserControl(userControl, title, null, 0, false, DirectionEnum.Vertical);
            }

            public void Add(UserControl userControl, string title, bool addToNewLeaf)
            {
                launcherBaseForm.AddUserControl(userControl, title, null, 0, addToNewLeaf, DirectionEnum.Vertical);
            }

            public void Add(UserControl userControl, string title, bool addToNewLeaf, DirectionEnum direction)
            {
                launcherBaseForm.AddUserControl(userControl, title, null, 0, addToNewLeaf, direction);
            }

            public void Add(UserControl userControl, string title, ImageList imageList, int imageIndex)
            {
                launcherBaseForm.AddUserControl(userControl, title, imageList, imageIndex, false, DirectionEnum.Vertical);
            }

            public void Add(UserControl userControl, string title, ImageList imageList, int imageIndex, bool addToNewLeaf)
            {
                launcherBaseForm.AddUserControl(userControl, title, imageList, imageIndex, addToNewLeaf, DirectionEnum.Vertical);
            }

            public void Add(UserControl userControl, string title, ImageList imageList, int imageIndex, bool addToNewLeaf, DirectionEnum Direction)
            {
                launcherBaseForm.AddUserControl(userControl, title, imageList, imageIndex, addToNewLeaf, Direction);
            }

            public void Add(UserControl userControl, string title, ImageList imageList, int imageIndex, UserControl addWithExistingUserControl)
            {
                // Overloads that name an existing control default to a horizontal split, while the
                // others default to vertical.
                launcherBaseForm.AddUserControl(userControl, title, imageList, imageIndex, addWithExistingUserControl, DirectionEnum.Horizontal);
            }

            public void Add(UserControl userControl, string title, UserControl addWithExistingUserControl)
            {
                launcherBaseForm.AddUserControl(userControl, title, null, 0, addWithExistingUserControl, DirectionEnum.Horizontal);
            }

            public void Add(UserControl userControl, string title, UserControl addWithExistingUserControl, DirectionEnum direction)
            {
                launcherBaseForm.AddUserControl(userControl, title, null, 0, addWithExistingUserControl, direction);
            }

            public bool Exists(UserControl userControl)
            {
                return launcherBaseForm.ExistsUserControl(userControl);
            }

            public void Remove(UserControl userControl)
            {
                // Removing a control that is not present is a no-op here, unlike
                // DockablePagesHandler.Remove, which passes the call straight through.
                if (Exists(userControl))
                {
                    launcherBaseForm.RemoveUserControl(userControl);
                }
            }

            public void Set_Title(UserControl userControl, string title)
            {
                launcherBaseForm.SetUserControlTitle(userControl, title);
            }

            public string Get_Title(UserControl userControl)
            {
                return launcherBaseForm.GetUserControlTitle(userControl);
            }

            /// <summary>
            /// The number of pages of the launcher.
            /// </summary>
            public int Count
            {
                get
                {
                    return launcherBaseForm.CountUserControls();
                }
            }

            public void Rebalance()
            {
                launcherBaseForm.Rebalance();
            }

            /// <summary>
            /// Bring a user control to front making the specified control the active user control.
            /// </summary>
            public void BringToFront(UserControl userControl)
            {
                launcherBaseForm.BringUserControlToFront(userControl);
            }

            /// <summary>
            /// Returns a generic list of the user controls of the application.
            /// </summary>
            public ICollection<UserControl> UserControls
            {
                get
                {
                    return launcherBaseForm.UserControls;
                }
            }

            #region Private properties

            private LauncherBaseForm launcherBaseForm;

            #endregion
        }

        private sealed class DockablePagesHandler : IDockablePages
        {
            #region Private field

            private LauncherBaseForm mainForm;

            #endregion

            #region Constructor

            /// <summary>
            /// Constructor.
            /// </summary>
            public DockablePagesHandler()
            {
                mainForm = (LauncherBaseForm)Application.Launcher.GUI.Form;
            }

            #endregion

            #region IDockablePages Members

            public void Add(UserControl userControl, string title, PageAddPositionEnum position, ImageList imageList, int imageIndex, bool autoHide, bool closeButton, bool dockWithRootParentIfExists)
            {
                mainForm.AddUserControlDocked(userControl, title, position, null, autoHide, imageList, imageIndex, closeButton, dockWithRootParentIfExists);
            }

            public void Add(UserControl uc, string Title, PageAddPositionEnum position, UserControl dockWithUserControl, ImageList imageList, int imageIndex, bool autoHide, bool closeButton)
            {
                // This overload always docks with the root parent when one exists.
                mainForm.AddUserControlDocked(uc, Title, position, dockWithUserControl, autoHide, imageList, imageIndex, closeButton, true);
            }

            public void ToggleContentAutoHide(UserControl userControl)
            {
                mainForm.ToggleContentAutoHide(userControl);
            }

            public bool Exists(UserControl userControl)
            {
                return mainForm.ExistsUserControlInDockingManager(userControl);
            }

            public void Remove(UserControl userControl)
            {
                mainForm.RemoveUserControlFromDockingManager(userControl);
            }

            public void BringToFront(UserControl userControl)
            {
                mainForm.BringToFrontDockedUserControl(userControl);
            }

            public int Count
            {
                get
                {
                    return mainForm.CountUserControlsDocked();
                }
            }

            public ICollection<UserControl> UserControls
            {
                get
                {
                    return mainForm.UserControlsDocked;
                }
            }

            public string Get_Title(UserControl userControl)
            {
                return mainForm.GetUserControlDockedTitle(userControl);
            }

            public void Set_Title(UserControl userControl, string title)
            {
                mainForm.SetUserControlDockedTitle(userControl, title);
            }

            public void PositionTop(UserControl userControl, bool positionTop)
            {
                mainForm.PositionTop(userControl, positionTop);
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
