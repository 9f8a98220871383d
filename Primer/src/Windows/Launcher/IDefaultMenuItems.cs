/*
 * Gives read-only access to the standard menu items that IMenu exposes through DefaultMenuItems.
 * Each getter returns one IMenuItem, such as Print, Quit, Help, About, Language or Font, which
 * callers can pass to IMenu methods such as SetVisible or SetChecked.
 */
namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Represents the default generic menu items
	/// </summary>
	public interface IDefaultMenuItems
	{
		IMenuItem Print
		{
			get;
		}

		IMenuItem Archive
		{
			get;
		}

		IMenuItem LogOnAs
		{
			get;
		}

		IMenuItem Quit
		{
			get;
		}

		IMenuItem Help
		{
			get;
		}

		IMenuItem About
		{
			get;
		}

		IMenuItem View
		{
			get;
		}
        
        IMenuItem Window
        {
            get;
        }

        IMenuItem Language
		{
			get;
		}

		IMenuItem LastError
		{
			get;
		}

        IMenuItem Font
        {
            get;
        }
    }


}
