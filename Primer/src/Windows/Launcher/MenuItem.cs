using System;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// <para>Contains information about a menu item. You can not add to the menus
    /// using this class.</para>
    /// <para>See <see cref="DefaultMenuItems"/>.</para>
    /// </summary>
    public class MenuItem: IMenuItem
    {
        #region Constructors
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public MenuItem()
            : base()
        {
        }

        /// <summary>
        /// Instantiates a MenuItem and sets the Text property.
        /// </summary>
        /// <param name="Text">The text of the menu item.</param>
        public MenuItem(String Text) :
            this()
        {
            // Text and Shortcut set in constructors do not raise PropertyChanged, because no
            // subscriber can exist yet.
            this.textString = Text;
        }

        /// <summary>
        /// Instantiates a MenuItem and sets the Text and Shortcut property.
        /// </summary>
        /// <param name="Text">The text of the menu item.</param>
        /// <param name="shortCut">Represents all keyboard shortcut keys.</param>
        public MenuItem(String Text, Shortcut shortCut) :
            this(Text)
        {
            this.shortCut = shortCut;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the displayed text of the menu item.
        /// </summary>
        public virtual String Text
        {
            get
            {
                return textString;
            }
            set
            {
                textString = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the tag of the item.
        /// </summary>
        public virtual String Tag
        {
            get
            {
                return tagString;
            }
            set
            {
                // Changing Tag does not raise PropertyChanged, unlike the other setters, so
                // listeners are not notified of tag changes.
                tagString = value;
            }
        }

        /// <summary>
        /// Gets or sets the user control associated with the menu item.
        /// </summary>
        public virtual UserControl UserControl
        {
            get
            {
                return fwUserControl;
            }
            set
            {
                fwUserControl = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the shortcut keys associated with the menu item.
        /// </summary>
        public virtual Shortcut Shortcut
        {
            get
            {
                return shortCut;
            }
            set
            {
                shortCut = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the image of the menu item.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Call this method whenever a property changes its value so that a <see cref="Primer.Windows.Launcher.MenuItem.PropertyChanged"/> can be raised.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            // The event is read twice; if the last handler is removed between the check and the
            // call on another thread, the call throws NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this);
            }
        }

        #endregion

        #region Public events
        /// <summary>
        /// Occurs whenever a property has been changed.
        /// </summary>
        public event MenuItemPropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private properties
        /// <summary>
        /// Text and Tag start as empty strings rather than null; Shortcut starts as None.
        /// </summary>
        private String textString = String.Empty;
        private String tagString = String.Empty;
        private Image image = null;
        private UserControl fwUserControl = null;
        private Shortcut shortCut = Shortcut.None;
        #endregion
    }
}
