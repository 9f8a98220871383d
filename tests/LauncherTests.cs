/*
 * Opens the example launcher's shell in the constructor for each test, with the working directory
 * switched to the example assembly's folder so its Launcher.xml is found. Each test then drives
 * the shell through the launcher's IGUI and inspects the resulting WinForms and docking controls
 * directly. Every ActionRaised event is recorded in actions, so tests can check which application
 * events the shell raised and in what order. Pump runs the message loop for a fixed time after an
 * action so queued layout and event work finishes before the asserts. Dispose closes the form,
 * clears the static launcher and restores the working directory so the next test starts clean.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using Crownwood.Magic.Docking;
using Crownwood.Magic.Menus;
using Primer.Windows.Launcher;
using Primer.Windows.Launcher.Forms;
using PrimerLauncher;
using Xunit;
using Labels = Primer.Common.Globalization.Language.Phrases.Labels;
using MenuItem = Primer.Windows.Launcher.MenuItem;
using PrimerApplication = Primer.Windows.Application;
using TabPage = Crownwood.Magic.Controls.TabPage;

namespace Tests
{
    /// <summary>
    /// The launcher shell (GUI and LauncherBaseForm) as the example program opens it: shown from the
    /// example's folder (its Launcher.xml), driven through its ILauncher.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor changes the working directory, so Dispose can put it
        /// back.
        /// </summary>
        private readonly string directory = Environment.CurrentDirectory;
        private readonly ExampleLauncher launcher = new ExampleLauncher(new string[0]);
        /// <summary>
        /// Events in the order the launcher raised them, including those raised while the shell
        /// starts.
        /// </summary>
        private readonly List<EventArgs> actions = new List<EventArgs>();
        private readonly LauncherBaseForm form;
        private readonly IGUI gui;

        public LauncherTests()
        {
            // The shell finds Launcher.xml relative to the current directory, so this must happen
            // before OpenShell.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(ExampleLauncher).Assembly.Location);
            // With the quit question off, closing the form in Dispose does not stop on a modal
            // dialog.
            launcher.QuitApplicationDialog = false;
            // Subscribed before the shell opens, so the startup event lands at actions[0], which
            // the first test relies on.
            launcher.ActionRaised += (sender, e) => actions.Add(e);
            try
            {
                form = PrimerLauncher.Program.OpenShell(launcher);
                gui = launcher.GUI;
                // The shell shows a failure of its start in the launcher's message box.
                Assert.Null(Ui.Modal(() => { form.Show(); Pump(400); }));
            }
            catch
            {
                // xunit calls no Dispose when the constructor fails.
                Dispose();
                // Rethrowing keeps the constructor's failure as the test's failure after cleanup.
                throw;
            }
        }

        public void Dispose()
        {
            // A test may have turned the question on, and it is turned off again so Close below
            // does not block.
            launcher.QuitApplicationDialog = false;
            // form is null when OpenShell threw in the constructor.
            if (form != null) form.Close();
            Pump(50);
            // The launcher is static, so it is cleared to keep this test's shell from reaching the
            // next test.
            PrimerApplication.Launcher = null;
            Environment.CurrentDirectory = directory;
        }

        private static void Pump(int milliseconds)
        {
            // The do-while runs DoEvents at least once even for zero milliseconds. Pump(50) makes
            // about five rounds of DoEvents and a 10 ms sleep.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        private MenuControl MenuBar
        {
            // Single throws when the form has no menu bar or more than one, so a change in layout
            // fails loudly.
            get { return form.Controls.OfType<MenuControl>().Single(); }
        }

        private TabbedGroups Groups
        {
            get { return form.Controls.OfType<TabbedGroups>().Single(); }
        }

        /// <summary>
        /// The menu bar's entry at the end of a path of texts.
        /// </summary>
        private ToolStripMenuItem Entry(params string[] path)
        {
            // Each text picks the single entry with that text on the current level, then descends
            // into its drop-down. For example, Entry("Top", "Child") finds Top on the bar, then
            // Child under it. A missing or duplicated text throws, and an empty path returns null.
            ToolStripItemCollection items = MenuBar.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path) {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        private TabPage PageOf(UserControl uc)
        {
            // Each item of the root sequence is cast to TabGroupLeaf, so a nested sequence would
            // throw. Returns null when the control is not on any page.
            for (int i = 0; i < Groups.RootSequence.Count; i++)
                foreach (TabPage page in ((TabGroupLeaf) Groups.RootSequence[i]).TabPages)
                    if (page.Control == uc) return page;
            return null;
        }

        /// <summary>
        /// Picks an entry of the context menu of the leaf showing the page, as the user does.
        /// </summary>
        private void PickFromTabMenu(UserControl uc, string text)
        {
            TabPage page = PageOf(uc);
            // The page is selected first, as a user's click on its tab would do, so the picked
            // entry applies to it.
            page.Selected = true;
            ContextMenuStrip menu = page.Parent.ContextMenuStrip;
            // Showing the menu raises its Opening event before the entry is clicked, as a right
            // click would.
            menu.Show(page.Parent, Point.Empty);
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
            menu.Close();
            // Lets the click's effects, such as closing the page, finish before the caller
            // asserts.
            Pump(50);
        }

        [Fact]
        public void ShellOpensWithDefaultMenusTitleStatusBarAndBoundsFromLauncherXml()
        {
            Assert.True(form.Visible);
            // The menu bar holds just the four default menus in this order, with no entries added
            // by the example.
            Assert.Equal(new[] { Labels.MNU_ARCHIVE.Text(), Labels.MNU_VIEW.Text(), Labels.MNU_WINDOWS.Text(), Labels.MNU_HELP.Text() },
                MenuBar.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new[] { Labels.MNU_LOGIN_AS.Text(), "-", Labels.MNU_PRINT.Text(), Labels.MNU_FONT.Text(), Labels.MNU_QUIT.Text() },
                Entry(Labels.MNU_ARCHIVE.Text()).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.True(Entry(Labels.MNU_HELP.Text(), Labels.MNU_ABOUT.Text()).Available);
            // Window stays hidden until a page is open.
            Assert.False(gui.Menu.IsVisible(gui.Menu.DefaultMenuItems.Window));
            // The title and the bounds checked below come from the example's Launcher.xml.
            Assert.Equal("Primer launcher example", form.Text);
            // Setting Title writes straight through to the form's caption.
            gui.Title = "Other title";
            Assert.Equal("Other title", form.Text);
            Assert.Same(form, gui.StatusBar.Parent);
            Assert.Equal(DockStyle.Bottom, gui.StatusBar.Dock);
            Assert.Equal(new Rectangle(40, 30, 900, 600), form.Bounds);
            // The first recorded event is the application event raised while the shell started.
            Assert.IsType<Primer.Windows.Application.ApplicationEventArgs>(actions[0]);
        }

        [Fact]
        public void ShellOpensInTheWindowStateOfLauncherXml()
        {
            // A random temp folder gets a copy of Launcher.xml with the window state changed to
            // Maximized, which relies on the file containing ">Normal<".
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Launcher.xml"), File.ReadAllText("Launcher.xml").Replace(">Normal<", ">Maximized<"));
            // Dispose restores the working directory afterwards.
            Environment.CurrentDirectory = folder;
            try {
                // A second launcher and shell, separate from the fixture's form, read the changed
                // file.
                LauncherBaseForm maximized = PrimerLauncher.Program.OpenShell(new ExampleLauncher(new string[0]) { QuitApplicationDialog = false });
                // Under Xvfb no window manager maximizes the window, so what the shell asks of one is checked.
                Assert.True(Ui.AsksForState("_NET_WM_STATE_MAXIMIZED_HORZ", () => { maximized.Show(); Pump(400); }));
                maximized.Close();
            }
            finally {
                // The folder is deleted recursively even when the assert fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PagesGoIntoNewOrExistingLeavesAndAreSelectedRetitledAndRemoved()
        {
            UserControl a = new UserControl(), b = new UserControl(), c = new UserControl();
            // a goes into the first leaf, b is asked for a new leaf, and c is added next to a.
            gui.Pages.Add(a, "A");
            gui.Pages.Add(b, "B", true, DirectionEnum.Horizontal);
            gui.Pages.Add(c, "C", a, DirectionEnum.Vertical);
            Assert.Equal(3, gui.Pages.Count);
            // Two leaves result: one holds a and c, the other holds b.
            Assert.Equal(2, Groups.RootSequence.Count);
            Assert.Equal(Crownwood.Magic.Common.DirectionEnum.Vertical, Groups.RootSequence.Direction);
            Assert.Same(PageOf(a).Parent, PageOf(c).Parent);
            Assert.NotSame(PageOf(a).Parent, PageOf(b).Parent);
            // The page added last is the selected one.
            Assert.True(PageOf(c).Selected);

            gui.Pages.BringToFront(a);
            Assert.True(PageOf(a).Selected);
            // BringToFront raises a PageSelectedEventArgs naming the control.
            Assert.Same(a, actions.OfType<PrimerApplication.PageSelectedEventArgs>().Last().Control);
            gui.Pages.Set_Title(a, "A2");
            Assert.Equal("A2", gui.Pages.Get_Title(a));
            Assert.Equal("A2", PageOf(a).Text);

            // b was the only page in its leaf, so removing it also removes the leaf.
            gui.Pages.Remove(b);
            Assert.False(gui.Pages.Exists(b));
            Assert.Equal(2, gui.Pages.Count);
            Assert.Equal(1, Groups.RootSequence.Count);
        }

        [Fact]
        public void EachPageHasItsWindowMenuEntryWhichBringsItToFrontUntilItCloses()
        {
            UserControl a = new UserControl(), b = new UserControl();
            gui.Pages.Add(a, "A");
            gui.Pages.Add(b, "B");
            // The Window menu becomes visible once a page is open.
            Assert.True(gui.Menu.IsVisible(gui.Menu.DefaultMenuItems.Window));
            // Window holds one entry per page, titled and ordered as the pages were added.
            Assert.Equal(new[] { "A", "B" }, Entry(Labels.MNU_WINDOWS.Text()).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

            Entry(Labels.MNU_WINDOWS.Text(), "A").PerformClick();
            Assert.True(PageOf(a).Selected);

            // Closing from the tab's context menu raises exactly one PageCloseEventArgs and drops
            // the page's Window entry.
            PickFromTabMenu(a, Labels.MNU_CLOSE.Text());
            Assert.False(gui.Pages.Exists(a));
            Assert.Same(a, actions.OfType<PrimerApplication.PageCloseEventArgs>().Single().Control);
            Assert.Equal(new[] { "B" }, Entry(Labels.MNU_WINDOWS.Text()).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        }

        [Fact]
        public void AListenerCancelsAnAddOrAClose()
        {
            UserControl kept = new UserControl(), refused = new UserControl();
            // Added after the fixture's recorder, this handler cancels every close and the add of
            // refused.
            launcher.ActionRaised += (sender, e) => {
                PrimerApplication.PageEventArgs page = e as PrimerApplication.PageEventArgs;
                if (page != null && (page is PrimerApplication.PageCloseEventArgs || page.Control == refused)) page.Cancel = true;
            };
            gui.Pages.Add(kept, "Kept");
            gui.Pages.Add(refused, "Refused");
            // A cancelled add leaves the page out of the collection altogether.
            Assert.False(gui.Pages.Exists(refused));
            Assert.Equal(1, gui.Pages.Count);

            PickFromTabMenu(kept, Labels.MNU_CLOSE.Text());
            // The cancelled close leaves the page open.
            Assert.True(gui.Pages.Exists(kept));
        }

        [Theory]
        [InlineData(PageAddPositionEnum.Left, DockStyle.Left)]
        [InlineData(PageAddPositionEnum.Right, DockStyle.Right)]
        [InlineData(PageAddPositionEnum.Top, DockStyle.Top)]
        [InlineData(PageAddPositionEnum.Bottom, DockStyle.Bottom)]
        [InlineData(PageAddPositionEnum.Float, DockStyle.Fill)]
        public void DockablePagesDockWhereAskedAndAreRetitledAndRemoved(PageAddPositionEnum position, DockStyle dock)
        {
            UserControl uc = new UserControl();
            uc.Size = new Size(150, 120);
            // The control gets a size before it is added.
            gui.DockablePages.Add(uc, "Docked", position, null, 0, false, true, false);
            // Lets the docking layout finish before the window is inspected.
            Pump(50);
            Assert.True(gui.DockablePages.Exists(uc));
            Assert.Equal(1, gui.DockablePages.Count);
            // Contents[0] is the only content, so its window is the one just created.
            WindowContentTabbed window = form.DockingManager.Contents[0].ParentWindowContent;
            Assert.Equal(dock, window.Dock);
            // Only Float puts the window on a form other than the shell, docked Fill.
            Assert.Equal(position == PageAddPositionEnum.Float, window.FindForm() != form);
            Assert.True(uc.Visible);
            // Each dockable page gets a View menu entry under its title.
            Assert.True(Entry(Labels.MNU_VIEW.Text(), "Docked").Available);

            gui.DockablePages.Set_Title(uc, "Renamed");
            Assert.Equal("Renamed", gui.DockablePages.Get_Title(uc));
            gui.DockablePages.Remove(uc);
            Assert.False(gui.DockablePages.Exists(uc));
            Assert.Equal(0, gui.DockablePages.Count);
            // Removing the only content disposes its window as well.
            Assert.True(window.IsDisposed);
        }

        [Fact]
        public void DockablePagesGroupWithAnExistingPaneAndAutoHide()
        {
            UserControl first = new UserControl(), second = new UserControl();
            gui.DockablePages.Add(first, "First", PageAddPositionEnum.Left, null, 0, false, false, false);
            // first is passed as the target, so both contents share one window, as checked below.
            gui.DockablePages.Add(second, "Second", PageAddPositionEnum.Right, first, null, 0, true, false);
            Pump(50);
            Assert.Equal(2, gui.DockablePages.Count);
            Assert.Same(form.DockingManager.Contents[0].ParentWindowContent, form.DockingManager.Contents[1].ParentWindowContent);
            // second starts hidden, and toggling auto-hide on first makes it visible.
            Assert.False(second.Visible);

            gui.DockablePages.ToggleContentAutoHide(first);
            Pump(50);
            Assert.True(second.Visible);
        }

        [Fact]
        public void AClosedDockablePageShowsAgainFromItsViewMenuEntry()
        {
            UserControl uc = new UserControl();
            gui.DockablePages.Add(uc, "Tasks", PageAddPositionEnum.Left, null, 0, false, true, false);
            WindowContentTabbed window = (WindowContentTabbed) form.DockingManager.Contents[0].ParentWindowContent;
            // The entry is found by the literal text "Close" on the tab control's context menu,
            // not by a translated label.
            ContextMenuStrip menu = window.TabControl.ContextMenuStrip;
            menu.Show(window, Point.Empty);
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Close").PerformClick();
            menu.Close();
            Pump(50);
            Assert.False(window.Visible);

            // The View entry shows the same window again, with the control inside it visible.
            Entry(Labels.MNU_VIEW.Text(), "Tasks").PerformClick();
            Pump(50);
            Assert.True(window.Visible);
            Assert.True(uc.Visible);
        }

        [Fact]
        public void MenusAreAddedRetitledCheckedHiddenAndRemovedAndTheirClicksReachTheHandlers()
        {
            List<object> clicks = new List<object>();
            ImageList images = new ImageList();
            images.Images.Add(new Bitmap(16, 16));
            // MenuItem here is the launcher's own type, which the alias at the top picks.
            IMenuItem top = new MenuItem("Top"), topWithHandler = new MenuItem("Run");
            IMenuItem child = new MenuItem("Child"), childWithIcon = new MenuItem("Icon");
            gui.Menu.Add(top);
            // Three overloads are used: a top entry with a handler, a child with a handler, and a
            // child with an image list and index.
            gui.Menu.Add(topWithHandler, (sender, e) => clicks.Add(sender));
            gui.Menu.Add(child, top, (sender, e) => clicks.Add(sender));
            gui.Menu.Add(childWithIcon, top, images, 0);
            Assert.True(gui.Menu.Exists(child));
            Assert.NotNull(Entry("Top", "Icon").Image);

            Entry("Top", "Child").PerformClick();
            Entry("Run").PerformClick();
            Assert.Equal(2, clicks.Count);
            // The handler's sender is the MenuCommand, not the ToolStripMenuItem that was clicked.
            Assert.IsType<MenuCommand>(clicks[0]);

            gui.Menu.SetTitle(child, "Renamed");
            Assert.Equal("Renamed", gui.Menu.GetTitle(child));
            // Setting Text on the IMenuItem updates the shown entry without calling SetTitle.
            child.Text = "Again";
            Assert.Equal("Again", Entry("Top", "Again").Text);
            gui.Menu.SetChecked(child, true);
            Assert.True(gui.Menu.IsChecked(child));
            Assert.True(Entry("Top", "Again").Checked);
            gui.Menu.SetVisible(top, false);
            Assert.False(gui.Menu.IsVisible(top));
            // A hidden entry is no longer Available on the menu bar.
            Assert.False(Entry("Top").Available);

            // Taken before the removal, so the assert shows that exactly one item went away.
            int count = gui.Menu.Count();
            gui.Menu.Remove(childWithIcon);
            Assert.False(gui.Menu.Exists(childWithIcon));
            Assert.Equal(count - 1, gui.Menu.Count());
            Assert.Equal(new[] { "Again" }, Entry("Top").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        }

        [Fact]
        public void TheAboutFormOpensFromTheHelpMenuWithTheImageAtImagePath()
        {
            Form about = Ui.Modal(() => Entry(Labels.MNU_HELP.Text(), Labels.MNU_ABOUT.Text()).PerformClick(), DialogResult.OK);
            Assert.IsType<AboutForm>(about);
            Assert.Same(gui.AboutForm.Form, about);

            string file = Path.GetTempFileName();
            try {
                // A 33 by 21 PNG is written so that its size identifies the image loaded from
                // ImagePath.
                using (Bitmap bitmap = new Bitmap(33, 21)) bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                gui.AboutForm.ImagePath = file;
                gui.AboutForm.ShowAboutForm(false);
                Assert.True(about.Visible);
                Assert.Equal(new Size(33, 21), gui.AboutForm.Image.Size);
                about.Close();
            }
            finally {
                // The temp file is deleted even when an assert fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void QuitFromTheArchiveMenuGoesThroughTheLauncher()
        {
            // Quit goes through the launcher, which ends up closing down and disposing the form.
            Entry(Labels.MNU_ARCHIVE.Text(), Labels.MNU_QUIT.Text()).PerformClick();
            Pump(50);
            Assert.True(launcher.IsClosingDown);
            Assert.True(form.IsDisposed);
        }

        [Theory]
        [InlineData(DialogResult.No, false)]
        [InlineData(DialogResult.Yes, true)]
        public void ClosingTheFormAsksTheLauncherToQuit(DialogResult answer, bool closed)
        {
            // With the question on, closing the form raises a dialog. The answer No leaves the
            // form and the launcher running, and Yes closes both.
            launcher.QuitApplicationDialog = true;
            Form asked = Ui.Modal(() => form.Close(), answer);
            Pump(50);
            Assert.NotNull(asked);
            Assert.Equal(closed, launcher.IsClosingDown);
            Assert.Equal(closed, form.IsDisposed);
        }
    }
}
