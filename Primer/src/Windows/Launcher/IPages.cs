using System.Windows.Forms;
using System.Collections.Generic;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// The IPages provides access to a PageController, whereby the GUI Adaptor utilises 
	/// to manage the layout that the set of input, output, onscreen workflow will be used.
	/// </summary>
    public interface IPages
    {
        /// <summary>
        /// The control instance serves as the page key for later Remove, Exists, title and
        /// BringToFront calls.
        /// </summary>
        void Add(System.Windows.Forms.UserControl uc, string title);
        /// <summary>
        /// addToNewLeaf places the page in a new leaf instead of the current one.
        /// </summary>
        void Add(System.Windows.Forms.UserControl uc, string title, bool addToNewLeaf);
        void Add(System.Windows.Forms.UserControl uc, string title, bool addToNewLeaf, DirectionEnum direction);
        /// <summary>
        /// addWithExistingUserControl names an already added page to group the new page with.
        /// </summary>
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.ImageList imageList, int imageIndex, System.Windows.Forms.UserControl addWithExistingUserControl);
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.ImageList imageList, int imageIndex);
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.ImageList imageList, int imageIndex, bool addToNewLeaf);
        /// <summary>
        /// imageIndex must be valid for imageList.
        /// </summary>
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.ImageList imageList, int imageIndex, bool addToNewLeaf, DirectionEnum direction);
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.UserControl addWithExistingUserControl);
        void Add(System.Windows.Forms.UserControl uc, string title, System.Windows.Forms.UserControl addWithExistingUserControl, DirectionEnum direction);
        void Remove(System.Windows.Forms.UserControl uc);
        bool Exists(System.Windows.Forms.UserControl uc);
        void Set_Title(System.Windows.Forms.UserControl uc, string text);
        string Get_Title(System.Windows.Forms.UserControl uc);

        /// <summary>
        /// Gets the number of pages in the Window.
        /// </summary>
        int Count
        {
            get;
        }

        /// <summary>
        /// Re-lays out existing pages.
        /// </summary>
        void Rebalance();
        void BringToFront(System.Windows.Forms.UserControl uc);

        /// <summary>
        /// The controls currently added as pages.
        /// </summary>
        ICollection<System.Windows.Forms.UserControl> UserControls
        {
            get;
        }
    }


    /// <summary>
	/// Determines how the page will be added to the GUI.
	/// </summary>
	public enum PageAddBehaviourEnum
	{
        /// <summary>
        /// Tabbed  
        /// </summary>
        Tabbed = 1,

        /// <summary>
        /// Columnized  
        /// </summary>
        Columnized = 2 
	}

    public enum PageAddPositionEnum
	{
		/// <summary>
		/// Numbered from 1, so default(PageAddPositionEnum), which is 0, is not a named member.
		/// </summary>
		Top = 1,
		Bottom = 2,
		Left = 3,
		Right = 4,
		Float = 5
	}


}
