// Stand-in for Crownwood Magic's docking (Crownwood.Magic.Docking.DockingManager, Content, State,
// WindowContentTabbed) as the Primer launcher calls it: each window is a panel of tabs
// docked to an edge of the form between the inner and outer controls, with a splitter, or held in a
// floating tool window; an auto-hidden window shrinks to a strip of buttons that slide it out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Docking
{
    public delegate void ContentHandler(Content c, EventArgs cea);

    /// <summary>
    /// Where a window is shown.
    /// </summary>
    public enum State
    {
        DockLeft,
        DockRight,
        DockTop,
        DockBottom,
        Floating
    }

    /// <summary>
    /// A control shown in the docking windows under a title.
    /// </summary>
    public class Content
    {
        private readonly DockingManager manager;
        private string title;
        private string fullTitle;
        internal bool Hidden;

        internal Content(DockingManager manager, Control control, string title)
        {
            this.manager = manager;
            Control = control;
            this.title = fullTitle = title;
            CloseOnHide = true;
        }

        public Control Control { get; private set; }

        internal ImageList ImageList;
        internal int ImageIndex;

        public string Title
        {
            get { return title; }
            set { title = value; if (ParentWindowContent != null) ParentWindowContent.UpdateContents(); }
        }

        /// <summary>
        /// The caption of a floating window showing this content.
        /// </summary>
        public string FullTitle
        {
            get { return fullTitle; }
            set { fullTitle = value; if (ParentWindowContent != null) ParentWindowContent.UpdateContents(); }
        }

        public Size DisplaySize { get; set; }

        public Size AutoHideSize { get; set; }

        public Size FloatingSize { get; set; }

        /// <summary>
        /// Whether the window's context menu offers to close this content.
        /// </summary>
        public bool CloseButton { get; set; }

        /// <summary>
        /// Closing removes the content when set; else it is hidden and stays in Contents.
        /// </summary>
        public bool CloseOnHide { get; set; }

        public WindowContentTabbed ParentWindowContent { get; internal set; }

        /// <summary>
        /// Shows the content (again, if hidden) as the selected tab of its window.
        /// </summary>
        public void BringToFront()
        {
            Hidden = false;
            if (ParentWindowContent == null) return;
            ParentWindowContent.UpdateContents();
            ParentWindowContent.Select(this);
            manager.OnContentShown(this);
        }

        /// <summary>
        /// Shows or hides the content's window by whether it holds a shown content.
        /// </summary>
        public void UpdateVisibility()
        {
            if (ParentWindowContent != null) ParentWindowContent.UpdateContents();
        }
    }

    /// <summary>
    /// The contents of a docking manager, in the order added.
    /// </summary>
    public class ContentCollection : IEnumerable
    {
        private readonly DockingManager manager;
        private readonly List<Content> list = new List<Content>();

        internal ContentCollection(DockingManager manager)
        {
            this.manager = manager;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Content this[int index]
        {
            get { return list[index]; }
        }

        /// <summary>
        /// The first content of that title, or null.
        /// </summary>
        public Content this[string title]
        {
            get { return list.Find(delegate(Content c) { return c.Title == title; }); }
        }

        public Content Add(Control control, string title)
        {
            Content c = new Content(manager, control, title);
            list.Add(c);
            return c;
        }

        public Content Add(Control control, string title, ImageList imageList, int imageIndex)
        {
            Content c = Add(control, title);
            c.ImageList = imageList;
            c.ImageIndex = imageIndex;
            return c;
        }

        /// <summary>
        /// Takes the content out of its window and out of the manager.
        /// </summary>
        public void Remove(Content c)
        {
            if (!list.Remove(c)) return;
            if (c.ParentWindowContent != null) c.ParentWindowContent.RemoveContent(c);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// A docking window showing its contents as tabs; docked to an edge of the form, or floating.
    /// Auto-hidden, it shows a strip of their titles.
    /// </summary>
    public class WindowContentTabbed : Panel
    {
        internal readonly DockingManager Manager;
        internal readonly List<Content> Contents = new List<Content>();
        internal State State;
        internal Splitter Splitter;
        internal Form FloatingForm;
        private readonly Controls.TabControl tabControl = new Controls.TabControl();
        private readonly FlowLayoutPanel strip = new FlowLayoutPanel();
        private bool autoHidden;
        private Content slidOut;

        internal WindowContentTabbed(DockingManager manager, State state)
        {
            Manager = manager;
            State = state;
            DockStyle edge = state == State.DockLeft ? DockStyle.Left : state == State.DockRight ? DockStyle.Right : state == State.DockTop ? DockStyle.Top : DockStyle.Bottom;
            Dock = state == State.Floating ? DockStyle.Fill : edge;
            tabControl.Dock = DockStyle.Fill;
            tabControl.ContextMenuStrip = new ContextMenuStrip();
            tabControl.ContextMenuStrip.Opening += delegate { FillContextMenu(); };
            strip.Visible = false;
            strip.AutoSize = true;
            strip.FlowDirection = state == State.DockLeft || state == State.DockRight ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            strip.Dock = edge;
            Controls.Add(tabControl);
            Controls.Add(strip);
        }

        internal void AddContent(Content c)
        {
            if (c.ParentWindowContent != null) c.ParentWindowContent.RemoveContent(c);
            Contents.Add(c);
            c.ParentWindowContent = this;
            UpdateContents();
        }

        /// <summary>
        /// Takes a content out; an emptied window leaves the form.
        /// </summary>
        internal void RemoveContent(Content c)
        {
            Contents.Remove(c);
            c.ParentWindowContent = null;
            c.Control.Parent = null;
            if (Contents.Count > 0) {
                UpdateContents();
                return;
            }
            if (Splitter != null) Splitter.Dispose();
            if (FloatingForm != null) FloatingForm.Dispose();
            Dispose();
        }

        public Controls.TabControl TabControl
        {
            get { return tabControl; }
        }

        internal bool AutoHidden
        {
            get { return autoHidden; }
            set { autoHidden = value; slidOut = null; UpdateContents(); }
        }

        /// <summary>
        /// Selects the content's tab; an auto-hidden window stays a strip until its button is clicked.
        /// </summary>
        internal void Select(Content c)
        {
            foreach (TabPage tabPage in tabControl.TabPages)
                if (tabPage.Tag == c) tabControl.SelectedTab = tabPage;
        }

        /// <summary>
        /// Rebuilds the tabs (and the auto-hide strip) from the shown contents, and sizes the window.
        /// </summary>
        internal void UpdateContents()
        {
            List<Content> shown = Contents.FindAll(delegate(Content c) { return !c.Hidden; });
            Content selected = tabControl.SelectedTab == null ? null : (Content) tabControl.SelectedTab.Tag;
            tabControl.TabPages.Clear();
            strip.Controls.Clear();
            tabControl.ImageList = null;
            foreach (Content c in shown) {
                TabPage tabPage = new TabPage(c.Title);
                tabPage.Tag = c;
                if (c.ImageList != null) {
                    tabControl.ImageList = c.ImageList;
                    tabPage.ImageIndex = c.ImageIndex;
                }
                c.Control.Dock = DockStyle.Fill;
                tabPage.Controls.Add(c.Control);
                tabControl.TabPages.Add(tabPage);
                if (c == selected) tabControl.SelectedTab = tabPage;
                Content content = c;
                Button button = new Button();
                button.Text = c.Title;
                button.AutoSize = true;
                button.Click += delegate { slidOut = slidOut == content ? null : content; UpdateContents(); Select(content); };
                strip.Controls.Add(button);
            }
            strip.Visible = autoHidden;
            tabControl.Visible = !autoHidden || slidOut != null;
            if (FloatingForm != null) {
                FloatingForm.Text = shown.Count > 0 ? shown[0].FullTitle : string.Empty;
                FloatingForm.Visible = shown.Count > 0 && Manager.Container.Visible;
                return;
            }
            Visible = shown.Count > 0;
            if (Splitter != null) Splitter.Visible = Visible && !autoHidden;
            if (shown.Count == 0) return;
            Size stripSize = strip.GetPreferredSize(Size.Empty);
            Size size = !autoHidden ? shown[0].DisplaySize : slidOut == null ? stripSize : slidOut.AutoHideSize + stripSize;
            if (State == State.DockLeft || State == State.DockRight)
                Width = size.Width;
            else
                Height = size.Height;
        }

        private void FillContextMenu()
        {
            ContextMenuStrip menu = tabControl.ContextMenuStrip;
            menu.Items.Clear();
            Content selected = tabControl.SelectedTab == null ? null : (Content) tabControl.SelectedTab.Tag;
            if (selected != null && selected.CloseButton)
                menu.Items.Add("Close", null, delegate { Manager.Close(selected); });
            if (Manager.ContextMenuTextHideAll != null)
                menu.Items.Add(Manager.ContextMenuTextHideAll, null, delegate { Manager.ShowAll(false); });
            if (Manager.ContextMenuTextShowAll != null)
                menu.Items.Add(Manager.ContextMenuTextShowAll, null, delegate { Manager.ShowAll(true); });
        }
    }

    /// <summary>
    /// Places contents in docking windows on the edges of a form, between its inner control (the one
    /// that fills) and its outer controls, or in floating windows; saves and loads where they are.
    /// </summary>
    public class DockingManager
    {
        private readonly ContentCollection contents;

        /// <summary>
        /// The stand-in draws with WinForms' own look whatever the visual style.
        /// </summary>
        public DockingManager(ContainerControl container, VisualStyle vs)
        {
            Container = container;
            contents = new ContentCollection(this);
        }

        internal ContainerControl Container { get; private set; }

        /// <summary>
        /// Docking windows sit just outside this control.
        /// </summary>
        public Control InnerControl { get; set; }

        /// <summary>
        /// Docking windows sit just inside this control, when no InnerControl is set.
        /// </summary>
        public Control OuterControl { get; set; }

        public string ContextMenuTextHideAll { get; set; }

        public string ContextMenuTextShowAll { get; set; }

        public ContentCollection Contents
        {
            get { return contents; }
        }

        public event ContentHandler ContentShown;

        internal void OnContentShown(Content c)
        {
            if (ContentShown != null) ContentShown(c, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a content in a new window in the given state.
        /// </summary>
        public WindowContentTabbed AddContentWithState(Content c, State state)
        {
            WindowContentTabbed window = new WindowContentTabbed(this, state);
            if (state == State.Floating) {
                Form form = new Form();
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = c.FloatingSize;
                form.Owner = Container as Form;
                form.Controls.Add(window);
                form.FormClosing += delegate(object sender, FormClosingEventArgs e) {
                    if (e.CloseReason != CloseReason.UserClosing) return;
                    e.Cancel = true;
                    foreach (Content content in window.Contents) content.Hidden = true;
                    window.UpdateContents();
                };
                window.FloatingForm = form;
            } else {
                window.Splitter = new Splitter();
                window.Splitter.Dock = window.Dock;
                Control before = InnerControl ?? OuterControl;
                Container.Controls.Add(window);
                Container.Controls.Add(window.Splitter);
                // WinForms docks in reverse order of the controls' indexes: the window goes in just
                // above the inner control, and its splitter between the two.
                if (before != null) {
                    Container.Controls.SetChildIndex(window, Container.Controls.GetChildIndex(before) + (before == InnerControl ? 1 : 0));
                    Container.Controls.SetChildIndex(window.Splitter, Container.Controls.GetChildIndex(window));
                }
            }
            c.Hidden = false;
            window.AddContent(c);
            OnContentShown(c);
            return window;
        }

        /// <summary>
        /// Moves a content into another window, as one more tab there.
        /// </summary>
        public WindowContentTabbed AddContentToWindowContent(Content c, WindowContentTabbed wc)
        {
            wc.AddContent(c);
            return wc;
        }

        /// <summary>
        /// Auto-hides a docked content's window, or shows it in full again; a floating one stays.
        /// </summary>
        public void ToggleContentAutoHide(Content c)
        {
            WindowContentTabbed window = c.ParentWindowContent;
            if (window != null && window.State != State.Floating) window.AutoHidden = !window.AutoHidden;
        }

        internal void Close(Content c)
        {
            if (c.CloseOnHide)
                contents.Remove(c);
            else {
                c.Hidden = true;
                c.UpdateVisibility();
            }
        }

        internal void ShowAll(bool show)
        {
            foreach (Content c in contents) {
                c.Hidden = !show;
                c.UpdateVisibility();
                if (show) OnContentShown(c);
            }
        }

        /// <summary>
        /// Writes each content's title, state, auto-hide and hidden flags.
        /// </summary>
        public void SaveConfigToFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DockingConfig");
            doc.AppendChild(root);
            foreach (Content c in contents) {
                if (c.ParentWindowContent == null) continue;
                XmlElement element = doc.CreateElement("Content");
                element.SetAttribute("Title", c.Title);
                element.SetAttribute("State", c.ParentWindowContent.State.ToString());
                element.SetAttribute("AutoHidden", c.ParentWindowContent.AutoHidden.ToString());
                element.SetAttribute("Hidden", c.Hidden.ToString());
                root.AppendChild(element);
            }
            doc.Save(filename);
        }

        /// <summary>
        /// Puts each content named in the file back where it was saved.
        /// </summary>
        public void LoadConfigFromFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            foreach (XmlElement element in doc.SelectNodes("/DockingConfig/Content")) {
                Content c = contents[element.GetAttribute("Title")];
                if (c == null) continue;
                AddContentWithState(c, (State) Enum.Parse(typeof(State), element.GetAttribute("State")));
                if (bool.Parse(element.GetAttribute("AutoHidden"))) ToggleContentAutoHide(c);
                c.Hidden = bool.Parse(element.GetAttribute("Hidden"));
                c.UpdateVisibility();
            }
        }
    }
}
