using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Sets up a listViewMenu and StatusBar for consistent look and feel in the gui
	/// </summary>
    public interface IMenu
    {
        /// <summary>
        /// Adds a menu item.
        /// </summary>
        void Add(IMenuItem menuItem);

        /// <summary>
        /// Adds a menu item and assigns the event handler to it
        /// </summary>
        void Add(IMenuItem menuItem, System.EventHandler theEventHandlerThatHandlesTheMenuClickedEvent);

        /// <summary>
        /// Add a menu item under a parent menu item
        /// </summary>
        void Add(IMenuItem menuItem, IMenuItem parentMenuItem);

        /// <summary>
        /// Add a menu item under a parent menu item
        /// </summary>
        void Add(IMenuItem menuItem, IMenuItem parentMenuItem, ImageList imageList, int imageIndex);
 
       
       /// <summary>
        /// Add a menu item under a parent menu item
        /// </summary>
        void Add(IMenuItem menuItem, IMenuItem parentMenuItem, System.EventHandler theEventHandlerThatHandlesTheMenuClickedEvent);


        /// <summary>
        /// Add a menu item under a parent menu item
        /// </summary>
        void Add(IMenuItem menuItem, IMenuItem parentMenuItem, System.EventHandler theEventHandlerThatHandlesTheMenuClickedEvent, ImageList imageList, int imageIndex);

        /// <summary>
        /// Changes the displayed text of an item already added.
        /// </summary>
        void SetTitle(IMenuItem menuItem, string title);

        string GetTitle(IMenuItem menuItem);

        /// <summary>
        /// Reports the item's checked state; SetChecked changes it.
        /// </summary>
        bool IsChecked(IMenuItem menuItem);

        void SetChecked(IMenuItem menuItem, bool checkedFlag);

        IDefaultMenuItems DefaultMenuItems
        {
            get;
        }

        /// <summary>
        /// Returns value denoting whether the menuItem is visible or not
        /// </summary>
        bool IsVisible(IMenuItem menuItem);

        /// <summary>
        /// Sets whether the menuItem should be visible or not
        /// </summary>
        void SetVisible(IMenuItem menuItem, bool visible);

        /// <summary>
        /// Removes a menu item.
        /// </summary>
        void Remove(IMenuItem menuItem);

        /// <summary>
        /// Count is a method here, unlike the Count property of IPages and IDockablePages.
        /// </summary>
        int Count();

        /// <summary>
        /// Tells whether menuItem was added, so callers can avoid adding it twice or removing an
        /// unknown item.
        /// </summary>
        bool Exists(IMenuItem menuItem);

        /// <summary>
        /// The items currently in the menu.
        /// </summary>
        ICollection<IMenuItem> MenuControls
        {
            get;
        }
    }
}
