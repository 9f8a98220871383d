  /*
   * Hosts the launcher's main window. A horizontal menu bar sits on top, a tabbed-group workspace
   * fills the middle, a status bar sits at the bottom, and a docking manager arranges panels
   * around the workspace. Each IMenuItem is turned into a MenuCommand, and the pair is recorded in
   * mainMenuCollection, through which every later lookup, property update and removal goes. Tab
   * pages get an entry under the default Window menu, and docked panels with a close button get
   * one under the View menu. Start-up is staged: OnLoad prepares docking, language texts and saved
   * bounds, then a 100 ms timer runs Init once, and Init starts a second timer that brings the
   * form forward and applies the saved window state.
   */
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using Crownwood.Magic.Collections;
  using Crownwood.Magic.Controls;
  using Crownwood.Magic.Docking;
  using Crownwood.Magic.Menus;
  using Primer.Common;
  using Primer.Common.Globalization.Language.Phrases;
  using static Primer.Windows.Application;
namespace Primer.Windows.Launcher.Forms {

  /// <summary>
  /// Serves as a base form. DockingManager is virtual and Init is internal virtual, so derived
  /// forms can replace how the docking manager is exposed and how first-time initialization runs.
  /// </summary>
  public class LauncherBaseForm : Form {
    private IContainer components;
    internal Primer.Windows.Controls.StatusBars.StatusBar statusBar;
    /// <summary>
    /// Created by the designer and enabled at the end of Init. Its tick handler disables it first,
    /// so it fires once each time it is enabled.
    /// </summary>
    internal Timer showMainFormTimer;
    /// <summary>
    /// Not created by InitializeComponent. OnLoad creates it and registers it with components when
    /// that container exists, so Dispose releases it with the rest.
    /// </summary>
    internal Timer initializingTimer;
    protected DockingManager dockingManager;
    /// <summary>
    /// Holds one pair per menu item added through AddMenu, linking the IMenuItem with its
    /// MenuCommand. Lookups run in both directions. Because it is initialized at declaration, it
    /// exists before InitializeComponent runs.
    /// </summary>
    private MainMenuCollection mainMenuCollection = new MainMenuCollection();
    protected TabbedGroups tabbedGroups;
    protected MenuControl menuControl;
    /// <summary>
    /// Set while a close request is handled so a nested Closing event does not call Quit again. It
    /// is reset when Quit asks to cancel, so the next close attempt is processed again.
    /// </summary>
    protected bool closingDoneBeforeBool = false;
    /// <summary>
    /// Guards Init so that event handlers are attached, and the form shown, only on the first call.
    /// </summary>
    protected bool initDoneBeforeBool = false;
    internal System.Windows.Forms.ImageList imageList;

    /// <summary>
    /// The show timer handler is attached here because the designer creates that timer. The
    /// initializing timer's handler is attached in OnLoad, where that timer is created.
    /// </summary>
    public LauncherBaseForm() {
      InitializeComponent();

      showMainFormTimer.Tick += OnShowMainFormTimer_Tick;
      Primer.Common.FormMethods.AddHorizontalSplitter(this.menuControl, this.tabbedGroups);

    }

    /// <summary>
    /// Reads and writes the tab workspace's background image directly; the form keeps no copy of
    /// its own.
    /// </summary>
    internal System.Drawing.Image BackGroundPicture {
      get {return this.tabbedGroups.BackgroundImage;}
      set {this.tabbedGroups.BackgroundImage = value;}
    }

    /// <summary>
    /// Stays null until SetupPilotForm runs from OnLoad. ManageLanguage reads the manager through
    /// this property rather than the field, so an override decides which manager receives the
    /// context menu texts.
    /// </summary>
    public virtual DockingManager DockingManager {
      get {return dockingManager;}
    }


    /// <summary>
    /// Builds a top-level command with no click handler, copying text and shortcut from the item,
    /// and returns it so the caller can keep a reference.
    /// </summary>
    internal MenuCommand AddMenu(IMenuItem FWMenuItem) {
      MenuCommand MyMenuCommand = new MenuCommand(FWMenuItem.Text);
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToMainMenu(FWMenuItem, MyMenuCommand);
      return MyMenuCommand;
    }

    /// <summary>
    /// Same as the handler-less overload, but the command is built through NewMenuCommand so clicks
    /// reach the given handler.
    /// </summary>
    internal MenuCommand AddMenu(IMenuItem FWMenuItem, EventHandler TheEventHandlerThatHandlesTheMenuClickedEvent) {
      MenuCommand MyMenuCommand = this.NewMenuCommand(FWMenuItem.Text, TheEventHandlerThatHandlesTheMenuClickedEvent);
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToMainMenu(FWMenuItem, MyMenuCommand);
      return MyMenuCommand;
    }


    /// <summary>
    /// The first top-level command goes in through AddRange, and every later one is inserted at
    /// index 1. The first command ever added therefore stays leftmost, and each newer command
    /// appears right after it. Example: adding A, B, C in that order yields A, C, B. The item's
    /// PropertyChanged is subscribed so later text, shortcut or image changes reach the command.
    /// </summary>
    private void AddToMainMenu(IMenuItem menuItem, MenuCommand menuCommand) {
      if (this.menuControl.MenuCommands.Count == 0)
        this.menuControl.MenuCommands.AddRange(new MenuCommand[] {menuCommand});
      else
        this.menuControl.MenuCommands.Insert(1, menuCommand);
      menuCommand.Tag = menuItem.Tag;
      menuItem.PropertyChanged += OnMenuItem_PropertyChanged;
      mainMenuCollection.Add(new LauncherMenuItem(menuItem, menuCommand));
    }

    /// <summary>
    /// The parent command is found through mainMenuCollection, so the parent item must already have
    /// been added through one of the AddMenu overloads.
    /// </summary>
    internal void AddMenu(IMenuItem FWMenuItem, IMenuItem ParentFWMenuItem) {
      MenuCommand MyMenuCommand = new MenuCommand(FWMenuItem.Text);
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToParentMenu(FWMenuItem, MyMenuCommand, mainMenuCollection.MenuCommand((ParentFWMenuItem)));
    }


    internal void AddMenu(IMenuItem FWMenuItem, EventHandler TheEventHandlerThatHandlesTheMenuClickedEvent, IMenuItem ParentFWMenuItem) {
      MenuCommand MyMenuCommand = this.NewMenuCommand(FWMenuItem.Text, TheEventHandlerThatHandlesTheMenuClickedEvent);
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToParentMenu(FWMenuItem, MyMenuCommand, mainMenuCollection.MenuCommand((ParentFWMenuItem)));
    }

    /// <summary>
    /// Passes the image list and index to the MenuCommand constructor. The handler overload below
    /// sets them afterwards instead, because NewMenuCommand only takes text and handler.
    /// </summary>
    internal void AddMenu(IMenuItem FWMenuItem, IMenuItem ParentFWMenuItem, ImageList ImageList, int ImageListIndex) {
      MenuCommand MyMenuCommand = new MenuCommand(FWMenuItem.Text, ImageList, ImageListIndex);
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToParentMenu(FWMenuItem, MyMenuCommand, mainMenuCollection.MenuCommand((ParentFWMenuItem)));
    }

    internal void AddMenu(IMenuItem FWMenuItem, EventHandler TheEventHandlerThatHandlesTheMenuClickedEvent, IMenuItem ParentFWMenuItem, ImageList ImageList, int ImageListIndex) {
      MenuCommand MyMenuCommand = this.NewMenuCommand(FWMenuItem.Text, TheEventHandlerThatHandlesTheMenuClickedEvent);
      MyMenuCommand.ImageList = ImageList;
      MyMenuCommand.ImageIndex = ImageListIndex;
      MyMenuCommand.Shortcut = FWMenuItem.Shortcut;
      this.AddToParentMenu(FWMenuItem, MyMenuCommand, mainMenuCollection.MenuCommand((ParentFWMenuItem)));
    }

    /// <summary>
    /// Appends to the end of the parent's submenu, unlike the index-1 insertion on the menu bar. It
    /// then copies the Tag, subscribes to changes and records the pair exactly as AddToMainMenu
    /// does.
    /// </summary>
    private void AddToParentMenu(IMenuItem menuItem, MenuCommand MyMenuCommand, MenuCommand MyParentMenuCommand) {
      MyMenuCommand.Tag = menuItem.Tag;
      MyParentMenuCommand.MenuCommands.AddRange(new MenuCommand[] {MyMenuCommand});
      menuItem.PropertyChanged += OnMenuItem_PropertyChanged;
      mainMenuCollection.Add(new LauncherMenuItem(menuItem, MyMenuCommand));
    }

    /// <summary>
    /// Copies shortcut and text onto the paired command on every change. The image is copied only
    /// when non-null, so setting an item's image to null leaves the previous image on the menu.
    /// Items with no recorded pair are ignored.
    /// </summary>
    internal void OnMenuItem_PropertyChanged(IMenuItem menuItem) {
      if (mainMenuCollection.Item(menuItem) != null) {
        mainMenuCollection.Item(menuItem).MenuCommand().Shortcut = menuItem.Shortcut;
        mainMenuCollection.Item(menuItem).MenuCommand().Text = menuItem.Text;
        if (menuItem.Image != null) mainMenuCollection.Item(menuItem).MenuCommand().Image = menuItem.Image;
      }
    }

    /// <summary>
    /// These getters dereference the looked-up command directly, so the item must already be
    /// recorded. SetMenuTitle and SetMenuIsVisible instead skip items that have no command.
    /// </summary>
    internal bool GetMenuIsChecked(IMenuItem FWMenuItem) {
      return mainMenuCollection.MenuCommand(FWMenuItem).Checked;
    }

    internal void SetMenuIsChecked(IMenuItem FWMenuItem, bool value) {
      mainMenuCollection.MenuCommand(FWMenuItem).Checked = value;
    }

    internal string GetMenuTitle(IMenuItem FWMenuItem) {
      return mainMenuCollection.MenuCommand(FWMenuItem).Text;
    }

    internal void SetMenuTitle(IMenuItem FWMenuItem, string value) {
      MenuCommand menuCommand = mainMenuCollection.MenuCommand(FWMenuItem);
      if (menuCommand != null) menuCommand.Text = value;
    }

    internal bool GetMenuIsVisible(IMenuItem FWMenuItem) {
      return mainMenuCollection.MenuCommand(FWMenuItem).Visible;
    }

    internal void SetMenuIsVisible(IMenuItem FWMenuItem, bool value) {
      if (FWMenuItem != null && mainMenuCollection != null && mainMenuCollection.MenuCommand(FWMenuItem) != null)
        mainMenuCollection.MenuCommand(FWMenuItem).Visible = value;
    }

    /// <summary>
    /// Searches the whole menu tree for the collection that directly holds the command and removes
    /// the command there. It then unsubscribes the change handler and drops the pair. If the
    /// command is not found in the tree, only the subscription and the pair are removed.
    /// </summary>
    internal void RemoveMenu(IMenuItem FWMenuItem) {
      MenuCommand MyMenuCommand = mainMenuCollection.MenuCommand(FWMenuItem);
      MenuCommandCollection myParentMenuCommands = GetParentMenuCommandsForMenuCommand(MyMenuCommand, this.menuControl.MenuCommands);
      if (myParentMenuCommands != null) myParentMenuCommands.Remove(MyMenuCommand);
      FWMenuItem.PropertyChanged -= OnMenuItem_PropertyChanged;
      mainMenuCollection.Remove(mainMenuCollection.Item(FWMenuItem));
    }

    /// <summary>
    /// Depth-first search. The current level is checked first, then each command's submenu in turn.
    /// The result is the collection that directly contains the command, or null when no level does.
    /// Example: for an entry under Window, the menu bar itself fails the first check, and recursion
    /// returns Window's MenuCommands.
    /// </summary>
    private MenuCommandCollection GetParentMenuCommandsForMenuCommand(MenuCommand menuCommand, MenuCommandCollection mnuCommands) {
      MenuCommandCollection myParent = mnuCommands;
      foreach (MenuCommand command in mnuCommands) {
        if (command == menuCommand) return mnuCommands;
      }
      foreach (MenuCommand childCommand in mnuCommands) {
        myParent = GetParentMenuCommandsForMenuCommand(menuCommand, childCommand.MenuCommands);
        if (myParent != null) return (myParent);
      }
      return (null);
    }

    internal void RemoveLanguageMenus() {
    }

    /// <summary>
    /// Any exception thrown by the lookup is reported as "not present" rather than propagated.
    /// </summary>
    internal bool ExistsMenu(IMenuItem menuItem) {
      try {
        if (mainMenuCollection.MenuCommand(menuItem) != null) return true;
      }
      catch {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Counts every recorded item at all menu levels, not only the commands on the bar.
    /// </summary>
    internal int MenuCount() {
      return mainMenuCollection.Count;
    }

    internal MenuCommand NewMenuCommand(string menuText) {
      return new MenuCommand(menuText);
    }

    internal MenuCommand NewMenuCommand(string menuText, EventHandler theEventHandlerThatHandlesTheMenuClickedEvent) {
      return new MenuCommand(menuText, theEventHandlerThatHandlesTheMenuClickedEvent);
    }

    internal void Rebalance() {
      this.tabbedGroups.Rebalance();
    }

    /// <summary>
    /// Must run before any docked content is added, since dockingManager is created here. The tab
    /// workspace and status bar are given to the manager as the controls its panel layout is
    /// bounded by.
    /// </summary>
    protected void SetupPilotForm() {
      this.dockingManager = new DockingManager(this, Crownwood.Magic.Common.VisualStyle.IDE);
      this.dockingManager.InnerControl = tabbedGroups;
      this.dockingManager.OuterControl = statusBar;

      // The user-changed action is raised before the language texts are applied. ManageLanguage
      // reads DockingManager, so the manager must already exist at this point.
      Application.Launcher.Action(Application.Launcher, new ApplicationEventArgs(Constants.ACTION_USERCHANGED));
      this.ManageLanguage();

      // Saved bounds are clamped one value at a time against the primary screen's working area. A
      // negative or too-large left or top becomes 0. A negative width or height becomes half the
      // area, and a too-large one becomes the full area. Example: with a 1920-wide area, Left 2500
      // becomes 0 and Width 3000 becomes 1920. Any exception leaves the designer bounds in place.
      try {
        int GUIPositionLeft = Settings.GUIPositionLeft;
        int GUIPositionTop = Settings.GUIPositionTop;
        int GUIHeight = Settings.GUIHeight;
        int GUIWidth = Settings.GUIWidth;

        if (GUIPositionLeft < 0)
          GUIPositionLeft = 0;
        if (GUIPositionLeft > Screen.PrimaryScreen.WorkingArea.Width)
          GUIPositionLeft = 0;
        if (GUIPositionTop < 0)
          GUIPositionTop = 0;
        if (GUIPositionTop > Screen.PrimaryScreen.WorkingArea.Height)
          GUIPositionTop = 0;
        if (GUIWidth < 0)
          GUIWidth = Screen.PrimaryScreen.WorkingArea.Width / 2;
        if (GUIWidth > Screen.PrimaryScreen.WorkingArea.Width)
          GUIWidth = Screen.PrimaryScreen.WorkingArea.Width;
        if (GUIHeight < 0)
          GUIHeight = Screen.PrimaryScreen.WorkingArea.Height / 2;
        if (GUIHeight > Screen.PrimaryScreen.WorkingArea.Height)
          GUIHeight = Screen.PrimaryScreen.WorkingArea.Height;

        this.Top = GUIPositionTop;
        this.Left = GUIPositionLeft;
        this.Height = GUIHeight;
        this.Width = GUIWidth;
      }
      catch{}
    }

    /// <summary>
    /// Copies label texts for the current language into the tab workspace menus and the docking
    /// context menu. The strings are assigned once, so this must be called again after the language
    /// changes.
    /// </summary>
    internal void ManageLanguage() {
      this.tabbedGroups.ProminentMenuText = Labels.TOPMOST.Text();
      this.tabbedGroups.RebalanceMenuText = Labels.REBALANCE.Text();
      this.tabbedGroups.CloseMenuText = Labels.MNU_CLOSE.Text();
      this.tabbedGroups.PrintMenuText = Labels.MNU_PRINT.Text();
      this.tabbedGroups.NewVerticalMenuText = Labels.NEW_VERTICAL_GROUP.Text();
      this.tabbedGroups.NewHorizontalMenuText = Labels.NEW_HORIZONTAL_GROUP.Text();
      this.tabbedGroups.MovePreviousMenuText = Labels.MOVE_TO_PREVIOUS_GROUP.Text();
      this.tabbedGroups.MoveNextMenuText = Labels.MOVE_TO_NEXT_GROUP.Text();
      this.DockingManager.ContextMenuTextHideAll = Labels.HIDEALL.Text();
      this.DockingManager.ContextMenuTextShowAll = Labels.SHOWALL.Text();
    }

    /// <summary>
    /// The direction applies to the whole root sequence, not just the target leaf; any other enum
    /// value leaves the orientation as it is. With NewLeaf true, the first leaf is reused while it
    /// has no pages; otherwise a new leaf is appended. With NewLeaf false, the page always goes
    /// into the first leaf, created if none exists. Example: one leaf holding two pages and NewLeaf
    /// true produces a second leaf.
    /// </summary>
    internal void AddUserControl(UserControl uc, string Title, ImageList ImageList, int ImageListIndex, bool NewLeaf, Windows.Launcher.DirectionEnum Direction) {
      TabGroupLeaf leaf;
      if (NewLeaf) {
        if (Direction == DirectionEnum.Horizontal)
          this.tabbedGroups.RootSequence.Direction = Crownwood.Magic.Common.DirectionEnum.Horizontal;
        else if (Direction ==  DirectionEnum.Vertical)
          this.tabbedGroups.RootSequence.Direction = Crownwood.Magic.Common.DirectionEnum.Vertical;

        if (this.tabbedGroups.RootSequence.Count == 0)
          leaf = this.tabbedGroups.RootSequence.AddNewLeaf();
        else {
          leaf = (TabGroupLeaf) this.tabbedGroups.RootSequence[0];
          if (leaf.TabPages.Count > 0) leaf = this.tabbedGroups.RootSequence.AddNewLeaf();
        }
      } else {
        if (this.tabbedGroups.RootSequence.Count == 0)
          leaf = this.tabbedGroups.RootSequence.AddNewLeaf();
        else
          leaf = (TabGroupLeaf) this.tabbedGroups.RootSequence[0];
      }
      AddUserControl(uc, Title, ImageList, ImageListIndex, leaf);
    }

    /// <summary>
    /// Places the page in the leaf holding AddToUc, or in the first leaf when AddToUc is on no tab
    /// page.
    /// </summary>
    internal void AddUserControl(UserControl uc, string Title, ImageList ImageList, int ImageListIndex, UserControl AddToUc, Windows.Launcher.DirectionEnum direction) {
      TabGroupLeaf tgl = GetTabGroupLeafForUserControl(AddToUc);
      if (tgl == null) tgl = (TabGroupLeaf) this.tabbedGroups.RootSequence[0];
      if(direction == DirectionEnum.Horizontal)
        this.tabbedGroups.RootSequence.Direction = Crownwood.Magic.Common.DirectionEnum.Horizontal;
      else if(direction == DirectionEnum.Vertical)
        this.tabbedGroups.RootSequence.Direction = Crownwood.Magic.Common.DirectionEnum.Vertical;

      AddUserControl(uc, Title, ImageList, ImageListIndex, tgl);
    }

    /// <summary>
    /// Adds and selects the page, creates a Window menu entry tied to the control, and makes the
    /// Window menu visible. Only then is PageAddedEventArgs raised. Because the page already exists
    /// at that point, a cancel is honored by removing the page again rather than by preventing it.
    /// </summary>
    private void AddUserControl(UserControl uc, string Title, ImageList ImageList, int ImageListIndex, TabGroupLeaf tgl) {
      Crownwood.Magic.Controls.TabPage MyTabPage;
      var menuItem = new MenuItem(Title);
      menuItem.UserControl = uc;
      if (ImageList == null) {
        MyTabPage = tgl.TabPages.Add(new Crownwood.Magic.Controls.TabPage(Title, uc));
        Application.Launcher.GUI.Menu.Add(menuItem, Application.Launcher.GUI.Menu.DefaultMenuItems.Window, mnuWindows_Click);
      } else {
        MyTabPage = tgl.TabPages.Add(new Crownwood.Magic.Controls.TabPage(Title, uc, ImageList, ImageListIndex));
        Application.Launcher.GUI.Menu.Add(menuItem, Application.Launcher.GUI.Menu.DefaultMenuItems.Window, mnuWindows_Click, ImageList, ImageListIndex);
      }
      MyTabPage.Selected = true;
      Application.Launcher.GUI.Menu.SetVisible(Application.Launcher.GUI.Menu.DefaultMenuItems.Window, true);
      var arg = new PageAddedEventArgs(uc);
      Application.Launcher.Action(this, arg);
      if (arg.Cancel) this.RemoveUserControl(uc);
    }

    /// <summary>
    /// Maps the clicked command back to its item to find the control and brings that page forward.
    /// When the control is no longer on any tab page, the Window menu is rebuilt from the current
    /// pages instead, and any error during the rebuild is ignored.
    /// </summary>
    private void mnuWindows_Click(object sender, EventArgs e) {
      if (sender == null) return;
      IMenuItem menuItem = mainMenuCollection.FWMenuItem(sender as MenuCommand);
                        
      foreach (UserControl userControl in this.UserControls) {
        if (userControl == menuItem.UserControl) {
          this.BringUserControlToFront(userControl);
          return;
        }
      }

      try {
        SyncWindowsMenu();
      }
      catch { }
    }

    /// <summary>
    /// Rebuilds the Window submenu from the current tab pages. It returns early when no items are
    /// recorded or when the default Window item is unavailable.
    /// </summary>
    internal void SyncWindowsMenu() {
      //Create the Windows menu
      if (mainMenuCollection == null || mainMenuCollection.Count == 0) return;
      if (Application.Launcher.GUI.Menu == null || Application.Launcher.GUI.Menu.DefaultMenuItems == null || Application.Launcher.GUI.Menu.DefaultMenuItems.Window == null) return;
      MenuCommandCollection myChildren = mainMenuCollection.MenuCommand(Application.Launcher.GUI.Menu.DefaultMenuItems.Window).MenuCommands;
      // Removes entries from the last index down, so each removal does not shift the entries still
      // to be visited.
      if (myChildren != null)
        for (int i = myChildren.Count - 1; i >= 0; i--) {
          this.RemoveMenu(mainMenuCollection.FWMenuItem(myChildren[i]));
        }

      
      // Leaves are walked last to first, so entries from later leaves are added before those of
      // earlier leaves.
      for (int j = this.tabbedGroups.RootSequence.Count - 1; j >= 0; j--) {
        TabGroupLeaf tgl = (TabGroupLeaf) this.tabbedGroups.RootSequence[j];
        if (tgl != null) {
          foreach (Crownwood.Magic.Controls.TabPage MyTabPage in tgl.TabPages) {
            UserControl uc = GetUserControlFromTabPage(MyTabPage);

            var menuItem = new MenuItem(MyTabPage.Title);
            menuItem.UserControl = uc;

            if (MyTabPage.ImageList == null) {
              Application.Launcher.GUI.Menu.Add(menuItem, Application.Launcher.GUI.Menu.DefaultMenuItems.Window, mnuWindows_Click);
            }
            else {
              Application.Launcher.GUI.Menu.Add(menuItem, Application.Launcher.GUI.Menu.DefaultMenuItems.Window, mnuWindows_Click, MyTabPage.ImageList, MyTabPage.ImageIndex);
            }
          }
        }
      }
    }

    /// <summary>
    /// PageSelectedEventArgs is raised only when a page holding the control is found.
    /// </summary>
    internal void BringUserControlToFront(UserControl uc) {
      Crownwood.Magic.Controls.TabPage tp = GetTabPageForUserControl(uc);
      if (tp != null) {
        tp.Selected = true;
        tp.BringToFront();

        Application.Launcher.Action(this, new PageSelectedEventArgs(uc));
      }
    }

    /// <summary>
    /// When only one leaf exists, an empty leaf is added and made active before the page is
    /// removed, so the active leaf is not the one being emptied. Compaction then drops empty
    /// leaves. On any failure, the first leaf is made active.
    /// </summary>
    internal void RemoveUserControl(UserControl uc) {
      TabGroupLeaf tabGroupLeaf = GetTabGroupLeafForUserControl(uc);
      Crownwood.Magic.Controls.TabPage tabPage = GetTabPageForUserControl(uc);

      try {
        if (tabPage != null && tabGroupLeaf != null) {
          if (tabbedGroups.RootSequence.Count == 1) {
            tabbedGroups.ActiveLeaf = tabbedGroups.RootSequence.AddNewLeaf();
            tabbedGroups.Compact(Crownwood.Magic.Controls.TabbedGroups.CompactFlags.RemoveEmptyTabLeaf);
          }

          tabGroupLeaf.TabPages.Remove(tabPage);
          tabbedGroups.Compact(Crownwood.Magic.Controls.TabbedGroups.CompactFlags.RemoveEmptyTabLeaf);
        }
      }
      catch {
        tabbedGroups.ActiveLeaf = (TabGroupLeaf) this.tabbedGroups.RootSequence[0];
      }
    }

    internal bool ExistsUserControl(UserControl uc) {
      if (GetTabPageForUserControl(uc) != null) return true;
      return false;
    }

    /// <summary>
    /// A null control gives an empty string. A control that is on no tab page throws PException
    /// naming the control.
    /// </summary>
    internal string GetUserControlTitle(UserControl uc) {
      if (uc != null) {
        Crownwood.Magic.Controls.TabPage tabpage = GetTabPageForUserControl(uc);
        if (tabpage != null) return tabpage.Title;
        throw new Primer.Exceptions.PException("Usercontrol does not exist in the usercontrol collection." + Environment.NewLine + "UserControl=" + uc.Name);
      }
      return string.Empty;
    }

    internal void SetUserControlTitle(UserControl uc, string value) {
      if (uc != null) {
        Crownwood.Magic.Controls.TabPage tabpage = GetTabPageForUserControl(uc);
        if (tabpage != null)
          tabpage.Title = value;
        else
          throw new Primer.Exceptions.PException("Usercontrol does not exist in the usercontrol collection." + Environment.NewLine + "UserControl=" + uc.Name);
      }
    }

    /// <summary>
    /// Looks only among docked contents, not tab pages. A null control gives an empty string; an
    /// unknown control throws.
    /// </summary>
    internal string GetUserControlDockedTitle(UserControl uc) {
      if (uc == null) return string.Empty;
      Content c = GetParentContentForUserControlInDockingManager(uc);
      if (c != null) return c.Title;
      throw new Primer.Exceptions.PException("Usercontrol does not exist in the usercontrol collection.");
    }

    /// <summary>
    /// Sets both the short and the full title so the two stay equal.
    /// </summary>
    internal void SetUserControlDockedTitle(UserControl uc, string value) {
      if (uc == null) return;
      Content c = GetParentContentForUserControlInDockingManager(uc);
      if (c != null) {
        c.Title = value;
        c.FullTitle = value;
      }
      else
        throw new Primer.Exceptions.PException("Usercontrol does not exist in the usercontrol collection.");
    }

    /// <summary>
    /// Sums the page counts of the root sequence's direct children, casting each one to
    /// TabGroupLeaf.
    /// </summary>
    internal int CountUserControls() {
      int count = 0;
      TabGroupLeaf tabGroupLeaf = null;
      for (int j = this.tabbedGroups.RootSequence.Count - 1; j >= 0; j--) {
        tabGroupLeaf = (TabGroupLeaf) this.tabbedGroups.RootSequence[j];
        count += tabGroupLeaf.TabPages.Count;
      }
      return count;
    }

    /// <summary>
    /// Builds a new list on each call, walking leaves last to first. A page whose control is not a
    /// UserControl contributes a null entry.
    /// </summary>
    internal System.Collections.Generic.ICollection<UserControl> UserControls {
      get {
        System.Collections.Generic.ICollection<UserControl> userControls = new System.Collections.Generic.List<UserControl>();
        for (int i = this.tabbedGroups.RootSequence.Count - 1; i >= 0; i--) {
          foreach (Crownwood.Magic.Controls.TabPage tabPage in ((TabGroupLeaf) this.tabbedGroups.RootSequence[i]).TabPages) {
            userControls.Add(GetUserControlFromTabPage(tabPage));
          }
        }
        return userControls;
      }
    }

    /// <summary>
    /// Scans leaves from last to first and returns the first page whose control is uc. Comparison
    /// is by reference.
    /// </summary>
    private Crownwood.Magic.Controls.TabPage GetTabPageForUserControl(UserControl uc) {
      for (int j = this.tabbedGroups.RootSequence.Count - 1; j >= 0; j--) {
        foreach (Crownwood.Magic.Controls.TabPage MyTabPage in ((TabGroupLeaf) this.tabbedGroups.RootSequence[j]).TabPages) {
          if (GetUserControlFromTabPage(MyTabPage) == uc) return MyTabPage;
        }
      }
      return null;
    }

    private TabGroupLeaf GetTabGroupLeafForUserControl(UserControl uc) {
      for (int j = this.tabbedGroups.RootSequence.Count - 1; j >= 0; j--) {
        TabGroupLeaf tabGroupLeaf = (TabGroupLeaf) this.tabbedGroups.RootSequence[j];
        foreach (Crownwood.Magic.Controls.TabPage MyTabPage in tabGroupLeaf.TabPages) {
          if (GetUserControlFromTabPage(MyTabPage) == uc) return tabGroupLeaf;
        }
      }
      return null;
    }


    private UserControl GetUserControlFromTabPage(Crownwood.Magic.Controls.TabPage tabpage) {
      if (tabpage == null) return null;
      return tabpage.Control as UserControl;
    }

    /// <summary>
    /// Unlike tab pages, the added event is raised before anything is created here, so a cancel
    /// means the panel is never built. The displayed, auto-hide and floating sizes all start from
    /// the control's current size. When the close button is shown, a View menu entry is added whose
    /// click brings the panel forward. The panel is placed by position. Then, if other content
    /// exists, it joins the window of dockWithExistingUserControl, or the first content's window
    /// when dockWithRootParent is set.
    /// </summary>
    internal void AddUserControlDocked(UserControl uc, string title , Windows.Launcher.PageAddPositionEnum position, UserControl dockWithExistingUserControl, bool autoHide, ImageList imageList, int imageIndex, bool closeButtonVisible, bool dockWithRootParent) {
      var arg = new PageAddedEventArgs(uc);
      Application.Launcher.Action(this, arg);
      if (arg.Cancel) return; 
      
      Content c;
      if (imageList == null)
        c = this.dockingManager.Contents.Add(uc, title);
      else
        c = this.dockingManager.Contents.Add(uc, title, imageList, imageIndex);

      var size = new System.Drawing.Size(uc.Width, uc.Height);
      c.DisplaySize = size;
      c.AutoHideSize = size;
      c.FloatingSize = size;
      c.BringToFront();

      c.CloseButton = closeButtonVisible; 
      if (c.CloseButton) {
        var menuItem = new MenuItem(title);
        menuItem.UserControl = uc;
        this.AddMenu(menuItem, new EventHandler(this.OnCustomTabbedPageMenu_Click), Application.Launcher.GUI.Menu.DefaultMenuItems.View, imageList, imageIndex);
        this.SetMenuIsVisible(menuItem, true);
      }

      this.dockingManager.AddContentWithState(c, GetMagicState(position));
      c.CloseOnHide = false;

      // The new content is already counted here, so more than one means there is other content to
      // join.
      if (dockingManager.Contents.Count > 1) {
        Content parentContentFromUserControl = GetParentContentForUserControlInDockingManager(dockWithExistingUserControl);
        if (parentContentFromUserControl != null)
          dockingManager.AddContentToWindowContent(c, dockingManager.Contents[parentContentFromUserControl.Title].ParentWindowContent);
        else if (dockWithRootParent)
          dockingManager.AddContentToWindowContent(c, dockingManager.Contents[0].ParentWindowContent);
      }

      if (autoHide)
        dockingManager.ToggleContentAutoHide(c);

      // Errors from switching tab strips to multiline are ignored, so they never stop a panel from
      // being added.
      try {
        SetMultiLine();
      }
      catch {}

      this.BringToFrontDockedUserControl(uc);
    }

    /// <summary>
    /// Maps the launcher position onto the docking library's state. Any value not listed falls back
    /// to DockLeft, the same as Left.
    /// </summary>
    private Crownwood.Magic.Docking.State GetMagicState(Windows.Launcher.PageAddPositionEnum pos) {
      if (pos == PageAddPositionEnum.Bottom)
        return Crownwood.Magic.Docking.State.DockBottom;
      if (pos == PageAddPositionEnum.Float)
        return Crownwood.Magic.Docking.State.Floating;
      if (pos == PageAddPositionEnum.Left)
        return Crownwood.Magic.Docking.State.DockLeft;
      if (pos == PageAddPositionEnum.Right)
        return Crownwood.Magic.Docking.State.DockRight;
      if (pos == PageAddPositionEnum.Top)
        return Crownwood.Magic.Docking.State.DockTop;
      return Crownwood.Magic.Docking.State.DockLeft;
    }

    /// <summary>
    /// Each parent window is cast to a tabbed window. An exception here ends the loop for the
    /// remaining contents and is swallowed by the caller's empty catch.
    /// </summary>
    private void SetMultiLine() {
      foreach (Content content in dockingManager.Contents) {
        if (content.ParentWindowContent != null) {
          WindowContentTabbed window = (WindowContentTabbed) content.ParentWindowContent;
          if (window != null) {
            window.TabControl.Multiline = true;
          }
        }
      }
    }

    internal void BringToFrontDockedUserControl(UserControl uc) {
      Content parentContentFromUserControl = this.GetParentContentForUserControlInDockingManager(uc);
      if (parentContentFromUserControl != null) {
        parentContentFromUserControl.BringToFront();
        parentContentFromUserControl.UpdateVisibility();
      }
    }

    /// <summary>
    /// Moves the tab strip of the window holding the control to the top or bottom. Controls that
    /// are not docked are ignored.
    /// </summary>
    internal void PositionTop(UserControl uc, bool positionTop) {
      Content parentContentFromUserControl = GetParentContentForUserControlInDockingManager(uc);
      if (parentContentFromUserControl != null) {
        if (parentContentFromUserControl.ParentWindowContent != null) {
          WindowContentTabbed wctab = (WindowContentTabbed) parentContentFromUserControl.ParentWindowContent;
          if (wctab != null) {
            wctab.TabControl.PositionTop = positionTop;
          }
        }
      }
    }


    /// <summary>
    /// Matches contents by reference to their control, returning the first match or null.
    /// </summary>
    private Content GetParentContentForUserControlInDockingManager(UserControl uc) {
      foreach (Content c in this.dockingManager.Contents) {
        if (c.Control == uc) return c;
      }
      return null;
    }

    /// <summary>
    /// Counts every content registered with the docking manager.
    /// </summary>
    internal int CountUserControlsDocked() {
      return this.dockingManager.Contents.Count;
    }


    /// <summary>
    /// Casts each content's control to UserControl, relying on contents having been added through
    /// AddUserControlDocked.
    /// </summary>
    internal System.Collections.Generic.ICollection<UserControl> UserControlsDocked {
      get {
        System.Collections.Generic.ICollection<UserControl> userControls = new System.Collections.Generic.List<UserControl>();
        foreach (Content c in this.dockingManager.Contents) {
          userControls.Add((UserControl) c.Control);
        }
        return userControls;
      }
    }

    internal bool ExistsUserControlInDockingManager(UserControl uc) {
      if (this.GetParentContentForUserControlInDockingManager(uc) != null) return true;
      return false;
    }

    /// <summary>
    /// Removes only the docking content. Controls not docked are ignored.
    /// </summary>
    internal void RemoveUserControlFromDockingManager(UserControl uc) {
      Content c = this.GetParentContentForUserControlInDockingManager(uc);
      if (c != null)
        this.dockingManager.Contents.Remove(c);
    }

    internal void ToggleContentAutoHide(UserControl uc) {
      Content c = this.GetParentContentForUserControlInDockingManager(uc);
      if (c != null)
        this.dockingManager.ToggleContentAutoHide(c);
    }

    /// <summary>
    /// Visible is forced false both before and after base.OnLoad, so the form stays hidden while it
    /// is set up. Refresh and DoEvents let pending messages run before the timer starts. The 100 ms
    /// timer defers Init until after Load has returned.
    /// </summary>
    protected override void OnLoad(EventArgs e) {
      this.Visible = false;
      this.SetupPilotForm();
      base.OnLoad(e);
      this.Visible = false;
      Refresh();
      System.Windows.Forms.Application.DoEvents();
      initializingTimer = (components == null) ? new Timer() : new Timer(components);
      initializingTimer.Interval = 100;
      initializingTimer.Tick += OnInitTimer_Tick;
      initializingTimer.Enabled = true;
      System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>
    /// If first-time initialization throws, the standard error message is shown, the quit
    /// confirmation is turned off and the application quits.
    /// </summary>
    internal virtual void Init() {
      try {
        if (!initDoneBeforeBool) {
          initDoneBeforeBool = true;
          tabbedGroups.PageLoading += tabbedGroups_PageLoading;
          tabbedGroups.PageCloseRequest += OnTabbedGroups_PageCloseRequest;
          tabbedGroups.ActiveLeafChanged += tabbedGroups_ActiveLeafChanged;
          tabbedGroups.Enter += tabbedGroups_Enter;

          this.dockingManager.ContentShown += dockingManager_ContentShown;

          // The Closing handler is attached only here, so a close before Init has run does not go
          // through Quit.
          this.Closing += OnMainForm_Closing;
          System.Threading.Thread.Sleep(1);
          System.Windows.Forms.Application.DoEvents();
          System.Windows.Forms.Cursor.Current = Cursors.Default;
          this.Visible = true;
          this.Opacity = 100;
          showMainFormTimer.Enabled = true;
        }
      }
      catch (Exception exc) {
        Application.Launcher.Exceptions.Show(Primer.Common.Globalization.Language.Phrases.Exceptions.ERROR_STANDARD_MESSAGE.Text(), exc);
        Application.Launcher.QuitApplicationDialog = false;
        Application.Launcher.Quit();
      }
    }

    /// <summary>
    /// Quit's return value decides whether the close is cancelled. When Quit cancels, the guard is
    /// cleared so a later close runs Quit again.
    /// </summary>
    private void OnMainForm_Closing(object sender, CancelEventArgs e) {
      try {
        if (!closingDoneBeforeBool) {
          closingDoneBeforeBool = true;
          e.Cancel = Application.Launcher.Quit();
          if (e.Cancel) closingDoneBeforeBool = false;
        }
      }
      catch {
        //Application was not loaded succesfully  
        //Need to force closing
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// The page's control is passed to the close event, and its Cancel is copied back. If the close
    /// goes ahead, the first Window entry whose text equals the page title is removed. Pages
    /// sharing a title therefore remove whichever matching entry comes first, and lookup errors are
    /// ignored.
    /// </summary>
    private void OnTabbedGroups_PageCloseRequest(TabbedGroups tg, TGCloseRequestEventArgs e) {
      UserControl uc = e.TabPage.Control as UserControl;
      if (e.TabPage == null || e.TabPage.Control == null) return;
      var arg = new PageCloseEventArgs(e.TabPage.Control);
      Application.Launcher.Action(this, arg);
      e.Cancel = arg.Cancel;
      if (!e.Cancel && uc != null) {
        try {
          foreach (MenuCommand mc in mainMenuCollection.MenuCommand(Application.Launcher.GUI.Menu.DefaultMenuItems.Window).MenuCommands) {
            if (mc.Text == e.TabPage.Title) {
              Application.Launcher.GUI.Menu.Remove(this.GetMenuControl(mc));
              break;
            }
          }
        }
        catch { }
      }
    }

    /// <summary>
    /// Linear search over the recorded pairs; returns null when the command has no item.
    /// </summary>
    internal IMenuItem GetMenuControl(MenuCommand mnuCommand) {
      foreach (LauncherMenuItem launcherMenuItem in mainMenuCollection) {
        if (mnuCommand == launcherMenuItem.MenuCommand()) return launcherMenuItem.MenuItem();
      }
      return null;
    }


    /// <summary>
    /// Returns a new list, so callers can modify it without affecting mainMenuCollection.
    /// </summary>
    internal System.Collections.Generic.ICollection<IMenuItem> GetMenuControls() {
      System.Collections.Generic.ICollection<IMenuItem> menuItems = new System.Collections.Generic.List<IMenuItem>();
      foreach (IMenuItem mi in mainMenuCollection) {
        menuItems.Add(mi);
      }
      return menuItems;
    }

    /// <summary>
    /// The layout file sits in a per-user folder under the running path, named by the upper-cased
    /// user name, so names differing only in case share one file. The folder is created on demand.
    /// Nothing is saved before the docking manager exists.
    /// </summary>
    internal void SaveLayout() {
      if (Application.Launcher.UserManager.User.Name != null && this.dockingManager != null) {
        string tempPath = Application.Launcher.RunningPath + "\\" + Application.Launcher.UserManager.User.Name.ToUpper()+"\\";
        if (!System.IO.Directory.Exists(tempPath))
          System.IO.Directory.CreateDirectory(tempPath);
        this.dockingManager.SaveConfigToFile(tempPath+Constants.PILOT_DOCK_LAYOUT_FILE_NAME);
      }
    }

    /// <summary>
    /// A missing folder or file skips loading. Load errors are logged rather than thrown, leaving
    /// the current layout in place.
    /// </summary>
    internal void ReadLayout() {
      if (Application.Launcher.UserManager.User.Name != null) {
        try {
          string tempPath = Application.Launcher.RunningPath + "\\" + Application.Launcher.UserManager.User.Name.ToUpper() + "\\";
          if (System.IO.Directory.Exists(tempPath) && System.IO.File.Exists(tempPath+Constants.PILOT_DOCK_LAYOUT_FILE_NAME)) {
            this.dockingManager.LoadConfigFromFile(tempPath+Constants.PILOT_DOCK_LAYOUT_FILE_NAME);
          }
        }
        catch (Exception exc) {
          Application.Launcher.Exceptions.Log("Error reading layout", exc);
        }
      }
    }
        
    #region TIMER EVENTS

    private void OnShowMainFormTimer_Tick(object sender, EventArgs e) {
      OnPilot_TimerEvent();
    }

    /// <summary>
    /// Disables itself before calling Init, so Init runs once per enable. Visible is reset to false
    /// until Init shows the form.
    /// </summary>
    private void OnInitTimer_Tick(object sender, EventArgs e) {
      initializingTimer.Enabled = false;
      this.Visible = false;
      Init();
      System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>
    /// TopMost is switched on and then off around DoEvents and BringToFront, raising the window
    /// above others without keeping it on top. The saved window state is applied next, and a
    /// minimized result is turned into Normal, so the form never ends this step minimized.
    /// </summary>
    private void OnPilot_TimerEvent() {
      showMainFormTimer.Enabled = false;
      Common.Log.Debug("OnPilot_TimerEvent: Mainform Tick");
      TopMost = true;
      System.Windows.Forms.Application.DoEvents();
      this.BringToFront();
      TopMost = false;
      try {
        this.WindowState = Settings.WindowState;
      }
      catch(Exception exc) {
        Log.Error("Failed to read WindowState element from the configuration file", exc);        
      }

      if (this.WindowState == FormWindowState.Minimized) {
        this.WindowState = FormWindowState.Normal;
      }
    }

    #endregion

    private void tabbedGroups_ActiveLeafChanged(object sender, EventArgs e) {
    }

    private void tabbedGroups_Enter(object sender, EventArgs e) {
    }

    private void dockingManager_ContentShown(Content c, EventArgs cea) {
    }

    private void tabbedGroups_PageLoading(TabbedGroups tg, TGPageLoadingEventArgs e) {
    }

    /// <summary>
    /// Maps the clicked View entry back to its item and brings that item's docked control forward.
    /// </summary>
    private void OnCustomTabbedPageMenu_Click(object sender, EventArgs e) {
      this.BringToFrontDockedUserControl(mainMenuCollection.FWMenuItem(sender as MenuCommand).UserControl);
    }

    #region Windows/DLL-functions

    [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    static extern uint GlobalGetAtomName(ushort nAtom, [System.Runtime.InteropServices.Out] System.Text.StringBuilder lpBuffer, int nSize); 

    [System.Runtime.InteropServices.DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
    static extern ushort GlobalDeleteAtom(ushort nAtom);

    #endregion

    #region HANDLE WM_COPYID MESSAGE
    protected override void WndProc(ref Message m) {

      const int WM_COPYID = 0x499;

      switch (m.Msg) {
        //The pilot is already running so it receives a message
        //*** input:
        //m.WParam The ID of the atom which was used to store the parameters. 
        //         This parameter can be retrieved using the GlobalGetAtomName function. 
        case WM_COPYID:
          //Get the message, which was copied to a global atom, back from the atom
          System.Text.StringBuilder atomName = new System.Text.StringBuilder(1024);
          // Reads up to 1024 characters of the atom's text. WParam is truncated to 16 bits, the
          // width of an atom.
          GlobalGetAtomName((ushort)m.WParam, atomName, 1024);
          // Arguments are separated by '|', so a '|' inside an argument splits it in two.
          string[] args = atomName.ToString().Split('|');
          //Free the global atom to clean up memory:
          GlobalDeleteAtom((ushort)m.WParam); 

          // The message is fully handled here and is not passed on to base.WndProc.
          Application.Launcher.Action(null, new StartUpEventArgs(false, args));          

          return;
      }
      
      base.WndProc(ref m);
    }
    #endregion

    /// <summary>
    /// Disposing components also releases the timers and image list registered with that container.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.statusBar = new Primer.Windows.Controls.StatusBars.StatusBar();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.showMainFormTimer = new System.Windows.Forms.Timer(this.components);
      this.menuControl = new Crownwood.Magic.Menus.MenuControl();
      this.tabbedGroups = new Crownwood.Magic.Controls.TabbedGroups();
      ((System.ComponentModel.ISupportInitialize)(this.tabbedGroups)).BeginInit();
      this.SuspendLayout();
      // 
      // statusBar
      // 
      this.statusBar.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
      this.statusBar.Location = new System.Drawing.Point(0, 709);
      this.statusBar.Name = "statusBar";
      this.statusBar.NotificationsEnabled = true;
      this.statusBar.ShowPanels = true;
      this.statusBar.Size = new System.Drawing.Size(988, 24);
      this.statusBar.TabIndex = 2;
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // menuControl
      // 
      this.menuControl.AnimateStyle = Crownwood.Magic.Menus.Animation.System;
      this.menuControl.AnimateTime = 100;
      this.menuControl.BackColor = System.Drawing.Color.WhiteSmoke;
      this.menuControl.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.menuControl.Direction = Crownwood.Magic.Common.DirectionEnum.Horizontal;
      this.menuControl.Dock = System.Windows.Forms.DockStyle.Top;
      this.menuControl.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
      this.menuControl.HighlightTextColor = System.Drawing.SystemColors.MenuText;
      this.menuControl.Location = new System.Drawing.Point(0, 0);
      this.menuControl.Name = "menuControl";
      this.menuControl.PlainSelectedTextColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.menuControl.Size = new System.Drawing.Size(988, 25);
      this.menuControl.Style = Crownwood.Magic.Common.VisualStyle.IDE;
      this.menuControl.TabIndex = 4;
      this.menuControl.TabStop = false;
      this.menuControl.Text = "MenuControl";
      // 
      // tabbedGroups
      // 
      this.tabbedGroups.AllowDrop = true;
      this.tabbedGroups.AtLeastOneLeaf = true;
      this.tabbedGroups.BackColor = System.Drawing.Color.WhiteSmoke;
      this.tabbedGroups.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabbedGroups.Location = new System.Drawing.Point(0, 25);
      this.tabbedGroups.Name = "tabbedGroups";
      this.tabbedGroups.PrintMenuText = null;
      this.tabbedGroups.ProminentLeaf = null;
      this.tabbedGroups.ResizeBarColor = System.Drawing.SystemColors.Control;
      this.tabbedGroups.Size = new System.Drawing.Size(988, 684);
      this.tabbedGroups.TabIndex = 5;
      // 
      // LauncherBaseForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(988, 733);
      this.Controls.Add(this.tabbedGroups);
      this.Controls.Add(this.menuControl);
      this.Controls.Add(this.statusBar);

      this.Name = "LauncherBaseForm";
      ((System.ComponentModel.ISupportInitialize)(tabbedGroups)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
