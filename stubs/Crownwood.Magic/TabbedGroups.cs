// Stand-in for Crownwood Magic's tabbed groups (Crownwood.Magic.Controls.TabbedGroups, TabGroupSequence,
// TabGroupLeaf, TabPage, TabControl, TGCloseRequestEventArgs, TGPageLoadingEventArgs) as the Primer
// launcher calls them: the root sequence lays its leaves side by side or stacked, each leaf is a
// WinForms TabControl of pages, and a leaf's context menu closes, moves and regroups its pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Controls
{
    public delegate void PageCloseRequestHandler(TabbedGroups tg, TGCloseRequestEventArgs e);

    public delegate void PageLoadingHandler(TabbedGroups tg, TGPageLoadingEventArgs e);

    /// <summary>
    /// Asks whether a page may close; set Cancel to keep it.
    /// </summary>
    public class TGCloseRequestEventArgs : CancelEventArgs
    {
        public TGCloseRequestEventArgs(TabPage tabPage)
        {
            TabPage = tabPage;
        }

        public TabPage TabPage { get; private set; }
    }

    /// <summary>
    /// Raised for each page a saved layout brings back; the stand-in saves no tab layout.
    /// </summary>
    public class TGPageLoadingEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// A tab control whose tabs sit on top or at the bottom.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl
    {
        internal TabGroupLeaf Leaf;

        public bool PositionTop
        {
            get { return Alignment == TabAlignment.Top; }
            set { Alignment = value ? TabAlignment.Top : TabAlignment.Bottom; }
        }
    }

    /// <summary>
    /// A page showing one control under a title.
    /// </summary>
    public class TabPage : System.Windows.Forms.TabPage
    {
        private readonly Control control;

        public TabPage(string title, Control control)
        {
            Text = title;
            this.control = control;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
        }

        public TabPage(string title, Control control, ImageList imageList, int imageIndex) : this(title, control)
        {
            ImageList = imageList;
            ImageIndex = imageIndex;
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public Control Control
        {
            get { return control; }
        }

        public ImageList ImageList { get; set; }

        /// <summary>
        /// Whether this is the shown page of its leaf; selecting it also makes its leaf active.
        /// </summary>
        public bool Selected
        {
            get
            {
                TabControl tabControl = Parent as TabControl;
                return tabControl != null && tabControl.SelectedTab == this;
            }
            set
            {
                TabControl tabControl = Parent as TabControl;
                if (!value || tabControl == null) return;
                tabControl.SelectedTab = this;
                tabControl.Leaf.Owner.ActiveLeaf = tabControl.Leaf;
            }
        }

        /// <summary>
        /// Shows the page in front of the other pages of its leaf, as its selected tab; the tabs
        /// keep their order.
        /// </summary>
        public new void BringToFront()
        {
            Selected = true;
        }
    }

    /// <summary>
    /// The pages of one leaf, in tab order.
    /// </summary>
    public class TabPageCollection : IEnumerable
    {
        private readonly TabGroupLeaf leaf;

        internal TabPageCollection(TabGroupLeaf leaf)
        {
            this.leaf = leaf;
        }

        public int Count
        {
            get { return leaf.TabControl.TabPages.Count; }
        }

        public TabPage Add(TabPage tabPage)
        {
            if (leaf.TabControl.ImageList == null) leaf.TabControl.ImageList = tabPage.ImageList;
            leaf.TabControl.TabPages.Add(tabPage);
            leaf.TabControl.Visible = true;
            return tabPage;
        }

        public void Remove(TabPage tabPage)
        {
            leaf.TabControl.TabPages.Remove(tabPage);
            leaf.TabControl.Visible = Count > 0;
        }

        public IEnumerator GetEnumerator()
        {
            return leaf.TabControl.TabPages.GetEnumerator();
        }
    }

    public abstract class TabGroupBase
    {
        internal TabbedGroups Owner;
    }

    /// <summary>
    /// A group of tab pages, shown as one tab control. Empty, it shows the background of its owner.
    /// </summary>
    public class TabGroupLeaf : TabGroupBase
    {
        internal readonly TabControl TabControl = new TabControl();
        private readonly TabPageCollection tabPages;

        internal TabGroupLeaf(TabbedGroups owner)
        {
            Owner = owner;
            tabPages = new TabPageCollection(this);
            TabControl.Leaf = this;
            TabControl.Visible = false;
            TabControl.ContextMenuStrip = new ContextMenuStrip();
            TabControl.ContextMenuStrip.Opening += delegate(object sender, CancelEventArgs e) { Owner.FillContextMenu(this, TabControl.ContextMenuStrip); };
            TabControl.SelectedIndexChanged += delegate(object sender, EventArgs e) { Owner.ActiveLeaf = this; };
            TabControl.Enter += delegate(object sender, EventArgs e) { Owner.ActiveLeaf = this; };
        }

        public TabPageCollection TabPages
        {
            get { return tabPages; }
        }
    }

    /// <summary>
    /// The leaves of the tabbed groups, laid out side by side (Horizontal) or stacked (Vertical).
    /// </summary>
    public class TabGroupSequence : TabGroupBase
    {
        private readonly List<TabGroupLeaf> leaves = new List<TabGroupLeaf>();
        private DirectionEnum direction = DirectionEnum.Horizontal;

        internal TabGroupSequence(TabbedGroups owner)
        {
            Owner = owner;
        }

        public DirectionEnum Direction
        {
            get { return direction; }
            set { direction = value; Owner.PerformLayout(); }
        }

        public int Count
        {
            get { return leaves.Count; }
        }

        public TabGroupBase this[int index]
        {
            get { return leaves[index]; }
        }

        public TabGroupLeaf AddNewLeaf()
        {
            return InsertNewLeaf(leaves.Count);
        }

        internal TabGroupLeaf InsertNewLeaf(int index)
        {
            TabGroupLeaf leaf = new TabGroupLeaf(Owner);
            leaves.Insert(index, leaf);
            Owner.Controls.Add(leaf.TabControl);
            Owner.PerformLayout();
            return leaf;
        }

        internal int IndexOf(TabGroupLeaf leaf)
        {
            return leaves.IndexOf(leaf);
        }

        internal void Remove(TabGroupLeaf leaf)
        {
            leaves.Remove(leaf);
            Owner.Controls.Remove(leaf.TabControl);
            Owner.PerformLayout();
        }
    }

    /// <summary>
    /// Pages in groups of tabs. The root sequence holds the groups (leaves); the active leaf is the
    /// one last selected in; a prominent leaf takes the whole area.
    /// </summary>
    public class TabbedGroups : UserControl, ISupportInitialize
    {
        [Flags]
        public enum CompactFlags
        {
            RemoveEmptyTabLeaf = 1
        }

        private readonly TabGroupSequence rootSequence;
        private TabGroupLeaf activeLeaf;
        private TabGroupLeaf prominentLeaf;
        private bool atLeastOneLeaf;

        public TabbedGroups()
        {
            rootSequence = new TabGroupSequence(this);
        }

        public event PageCloseRequestHandler PageCloseRequest;

        public event PageLoadingHandler PageLoading;

        public event EventHandler ActiveLeafChanged;

        public TabGroupSequence RootSequence
        {
            get { return rootSequence; }
        }

        /// <summary>
        /// Keeps one (empty) leaf when the last page goes.
        /// </summary>
        public bool AtLeastOneLeaf
        {
            get { return atLeastOneLeaf; }
            set
            {
                atLeastOneLeaf = value;
                if (value && rootSequence.Count == 0) rootSequence.AddNewLeaf();
            }
        }

        public TabGroupLeaf ActiveLeaf
        {
            get { return activeLeaf; }
            set
            {
                if (activeLeaf == value) return;
                activeLeaf = value;
                if (ActiveLeafChanged != null) ActiveLeafChanged(this, EventArgs.Empty);
            }
        }

        public TabGroupLeaf ProminentLeaf
        {
            get { return prominentLeaf; }
            set { prominentLeaf = value; PerformLayout(); }
        }

        public Color ResizeBarColor { get; set; }

        public string ProminentMenuText { get; set; }

        public string RebalanceMenuText { get; set; }

        public string CloseMenuText { get; set; }

        public string PrintMenuText { get; set; }

        public string NewVerticalMenuText { get; set; }

        public string NewHorizontalMenuText { get; set; }

        public string MovePreviousMenuText { get; set; }

        public string MoveNextMenuText { get; set; }

        /// <summary>
        /// Gives every leaf the same share of the area.
        /// </summary>
        public void Rebalance()
        {
            PerformLayout();
        }

        /// <summary>
        /// Drops empty leaves, keeping one when AtLeastOneLeaf is set.
        /// </summary>
        public void Compact(CompactFlags flags)
        {
            if ((flags & CompactFlags.RemoveEmptyTabLeaf) == 0) return;
            for (int i = rootSequence.Count - 1; i >= 0; i--) {
                TabGroupLeaf leaf = (TabGroupLeaf) rootSequence[i];
                if (leaf.TabPages.Count > 0 || (atLeastOneLeaf && rootSequence.Count == 1)) continue;
                rootSequence.Remove(leaf);
                if (prominentLeaf == leaf) ProminentLeaf = null;
                if (activeLeaf == leaf) ActiveLeaf = rootSequence.Count > 0 ? (TabGroupLeaf) rootSequence[0] : null;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }

        /// <summary>
        /// Asks the listeners, then closes the page unless one cancelled.
        /// </summary>
        internal void ClosePage(TabGroupLeaf leaf, TabPage tabPage)
        {
            TGCloseRequestEventArgs e = new TGCloseRequestEventArgs(tabPage);
            if (PageCloseRequest != null) PageCloseRequest(this, e);
            if (e.Cancel) return;
            leaf.TabPages.Remove(tabPage);
            Compact(CompactFlags.RemoveEmptyTabLeaf);
        }

        /// <summary>
        /// Moves a page into the leaf at index, or into a new leaf there when newLeaf is set.
        /// </summary>
        private void MovePage(TabGroupLeaf from, TabPage tabPage, int index, bool newLeaf)
        {
            TabGroupLeaf to = newLeaf ? rootSequence.InsertNewLeaf(index) : (TabGroupLeaf) rootSequence[index];
            from.TabPages.Remove(tabPage);
            to.TabPages.Add(tabPage);
            tabPage.Selected = true;
            Compact(CompactFlags.RemoveEmptyTabLeaf);
        }

        /// <summary>
        /// The leaf's context menu, built from the current menu texts; a null text leaves its entry out.
        /// </summary>
        internal void FillContextMenu(TabGroupLeaf leaf, ContextMenuStrip menu)
        {
            menu.Items.Clear();
            TabPage tabPage = leaf.TabControl.SelectedTab as TabPage;
            int index = rootSequence.IndexOf(leaf);
            AddMenuEntry(menu, ProminentMenuText, true, delegate { ProminentLeaf = prominentLeaf == leaf ? null : leaf; });
            AddMenuEntry(menu, RebalanceMenuText, true, delegate { Rebalance(); });
            if (tabPage == null) return;
            AddMenuEntry(menu, CloseMenuText, true, delegate { ClosePage(leaf, tabPage); });
            bool more = leaf.TabPages.Count > 1;
            AddMenuEntry(menu, NewVerticalMenuText, more, delegate { rootSequence.Direction = DirectionEnum.Vertical; MovePage(leaf, tabPage, index + 1, true); });
            AddMenuEntry(menu, NewHorizontalMenuText, more, delegate { rootSequence.Direction = DirectionEnum.Horizontal; MovePage(leaf, tabPage, index + 1, true); });
            AddMenuEntry(menu, MovePreviousMenuText, index > 0, delegate { MovePage(leaf, tabPage, index - 1, false); });
            AddMenuEntry(menu, MoveNextMenuText, index < rootSequence.Count - 1, delegate { MovePage(leaf, tabPage, index + 1, false); });
        }

        private static void AddMenuEntry(ContextMenuStrip menu, string text, bool enabled, EventHandler onClick)
        {
            if (text == null) return;
            ToolStripItem item = menu.Items.Add(text, null, onClick);
            item.Enabled = enabled;
        }

        /// <summary>
        /// Splits the area evenly between the leaves, in the sequence's direction.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            Rectangle area = ClientRectangle;
            int count = rootSequence.Count;
            for (int i = 0; i < count; i++) {
                TabGroupLeaf leaf = (TabGroupLeaf) rootSequence[i];
                Rectangle bounds = area;
                if (prominentLeaf != null)
                    bounds = leaf == prominentLeaf ? area : Rectangle.Empty;
                else if (rootSequence.Direction == DirectionEnum.Horizontal)
                    bounds = new Rectangle(area.Left + area.Width * i / count, area.Top, area.Width * (i + 1) / count - area.Width * i / count, area.Height);
                else
                    bounds = new Rectangle(area.Left, area.Top + area.Height * i / count, area.Width, area.Height * (i + 1) / count - area.Height * i / count);
                leaf.TabControl.Bounds = bounds;
            }
        }
    }
}
