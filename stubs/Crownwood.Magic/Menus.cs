// Stand-in for Crownwood Magic's menus (Crownwood.Magic.Menus.MenuCommand, MenuControl, Animation
// and Crownwood.Magic.Collections.MenuCommandCollection) as the Primer launcher calls them: each
// command is shown by a WinForms ToolStripMenuItem ("-" by a separator), the menu bar is a MenuStrip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Menus
{
    /// <summary>
    /// How drop down menus are animated; System follows the system setting, as WinForms menus do.
    /// </summary>
    public enum Animation
    {
        System
    }

    /// <summary>
    /// One menu command: its text, shortcut, image, checked and visible state, its child commands,
    /// and the click handler. A command whose text is "-" is a separator.
    /// </summary>
    public class MenuCommand
    {
        private readonly ToolStripItem item;
        private readonly ToolStripMenuItem menuItem;
        private readonly MenuCommandCollection menuCommands;
        private Shortcut shortcut = Shortcut.None;
        private ImageList imageList;
        private int imageIndex = -1;

        public MenuCommand(string text)
        {
            if (text == "-")
                item = new ToolStripSeparator { Text = text };
            else
                item = menuItem = new ToolStripMenuItem(text);
            item.Click += delegate(object sender, EventArgs e) { if (Click != null) Click(this, e); };
            menuCommands = new MenuCommandCollection(menuItem == null ? null : menuItem.DropDownItems);
        }

        public MenuCommand(string text, EventHandler clickHandler) : this(text)
        {
            Click += clickHandler;
        }

        public MenuCommand(string text, ImageList imageList, int imageIndex) : this(text)
        {
            this.imageList = imageList;
            ImageIndex = imageIndex;
        }

        /// <summary>
        /// Raised with the command as sender when the user picks it.
        /// </summary>
        public event EventHandler Click;

        public string Text
        {
            get { return item.Text; }
            set { item.Text = value; }
        }

        public Shortcut Shortcut
        {
            get { return shortcut; }
            set
            {
                shortcut = value;
                if (menuItem != null) menuItem.ShortcutKeys = (Keys) value;
            }
        }

        public object Tag { get; set; }

        public bool Checked
        {
            get { return menuItem != null && menuItem.Checked; }
            set { if (menuItem != null) menuItem.Checked = value; }
        }

        /// <summary>
        /// The command's own visibility, whether or not its menu is open.
        /// </summary>
        public bool Visible
        {
            get { return item.Available; }
            set { item.Available = value; }
        }

        public Image Image
        {
            get { return item.Image; }
            set { item.Image = value; }
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; ImageIndex = imageIndex; }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set
            {
                imageIndex = value;
                if (imageList != null && value >= 0 && value < imageList.Images.Count) item.Image = imageList.Images[value];
            }
        }

        public MenuCommandCollection MenuCommands
        {
            get { return menuCommands; }
        }

        internal ToolStripItem Item
        {
            get { return item; }
        }
    }

    /// <summary>
    /// The menu bar: a MenuStrip showing the top level commands of MenuCommands.
    /// </summary>
    public class MenuControl : MenuStrip
    {
        private readonly MenuCommandCollection menuCommands;
        private DirectionEnum direction = DirectionEnum.Horizontal;

        public MenuControl()
        {
            menuCommands = new MenuCommandCollection(Items);
        }

        public MenuCommandCollection MenuCommands
        {
            get { return menuCommands; }
        }

        public Animation AnimateStyle { get; set; }

        public int AnimateTime { get; set; }

        public DirectionEnum Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                LayoutStyle = value == DirectionEnum.Horizontal ? ToolStripLayoutStyle.HorizontalStackWithOverflow : ToolStripLayoutStyle.VerticalStackWithOverflow;
            }
        }

        public Color HighlightTextColor { get; set; }

        public Color PlainSelectedTextColor { get; set; }

        public VisualStyle Style { get; set; }
    }
}

namespace Crownwood.Magic.Collections
{
    using Crownwood.Magic.Menus;

    /// <summary>
    /// The child commands of a command or of the menu bar, kept in step with the WinForms items that
    /// show them.
    /// </summary>
    public class MenuCommandCollection : IEnumerable
    {
        private readonly List<MenuCommand> list = new List<MenuCommand>();
        private readonly ToolStripItemCollection items;

        internal MenuCommandCollection(ToolStripItemCollection items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public MenuCommand this[int index]
        {
            get { return list[index]; }
        }

        public void AddRange(MenuCommand[] menuCommands)
        {
            foreach (MenuCommand menuCommand in menuCommands) Insert(list.Count, menuCommand);
        }

        public void Insert(int index, MenuCommand menuCommand)
        {
            list.Insert(index, menuCommand);
            if (items != null) items.Insert(index, menuCommand.Item);
        }

        public void Remove(MenuCommand menuCommand)
        {
            if (!list.Remove(menuCommand)) return;
            if (items != null) items.Remove(menuCommand.Item);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
