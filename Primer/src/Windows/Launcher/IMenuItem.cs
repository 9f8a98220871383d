/*
 * Describes a menu entry's text, shortcut, tag, image and associated user control. Its
 * PropertyChanged event is declared with the delegate below, which hands listeners the item
 * itself.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for IMenuItem.
	/// </summary>
	public interface IMenuItem
	{
        event MenuItemPropertyChangedEventHandler PropertyChanged;

        string Text
        { 
            get; set; 
        }

        Shortcut Shortcut
		{
			get; set;
		}

        string Tag
		{
			get; set;
		}

        UserControl UserControl
		{
			get; set;
		}

        Image Image
        {
            get; set;
        }
    }


    /// <summary>
    /// Handler for PropertyChanged; it receives the menu item itself instead of a sender and event
    /// arguments.
    /// </summary>
    public delegate void MenuItemPropertyChangedEventHandler(IMenuItem menuItem);


}
