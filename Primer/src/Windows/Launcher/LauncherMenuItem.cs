using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Menus;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// Pairs a launcher <see cref="IMenuItem"/> with the <see cref="Crownwood.Magic.Menus.MenuCommand"/> that shows it
    /// in the main menu; as an <see cref="IMenuItem"/> it stands for the item it holds.
    /// </summary>
    internal sealed class LauncherMenuItem : IMenuItem
    {
        #region Constructors
        /// <summary>
        /// Instantiates a LauncherMenuItem for a menu item and its menu command.
        /// </summary>
        public LauncherMenuItem(IMenuItem menuItem, MenuCommand menuCommand)
        {
            this.menuItem = menuItem;
            this.menuCommand = menuCommand;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The menu item.
        /// </summary>
        public IMenuItem MenuItem()
        {
            return menuItem;
        }

        /// <summary>
        /// The menu command showing the menu item.
        /// </summary>
        public MenuCommand MenuCommand()
        {
            return menuCommand;
        }
        #endregion

        #region IMenuItem Members
        public event MenuItemPropertyChangedEventHandler PropertyChanged
        {
            add { menuItem.PropertyChanged += value; }
            remove { menuItem.PropertyChanged -= value; }
        }

        public string Text
        {
            get { return menuItem.Text; }
            set { menuItem.Text = value; }
        }

        public Shortcut Shortcut
        {
            get { return menuItem.Shortcut; }
            set { menuItem.Shortcut = value; }
        }

        public string Tag
        {
            get { return menuItem.Tag; }
            set { menuItem.Tag = value; }
        }

        public UserControl UserControl
        {
            get { return menuItem.UserControl; }
            set { menuItem.UserControl = value; }
        }

        public Image Image
        {
            get { return menuItem.Image; }
            set { menuItem.Image = value; }
        }
        #endregion

        #region Private properties
        private readonly IMenuItem menuItem;
        private readonly MenuCommand menuCommand;
        #endregion
    }
}
