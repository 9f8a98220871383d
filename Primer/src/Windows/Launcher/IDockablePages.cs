using System.Collections.Generic;
using System.Windows.Forms;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// Pages that dock at a side or float; they are addressed by the UserControl instance passed to
    /// Add.
    /// </summary>
    public interface IDockablePages
    {
        /// <summary>
        /// imageIndex picks the icon from imageList; dockWithRootParentIfExists asks to dock with a
        /// root parent when one exists.
        /// </summary>
        void Add(UserControl uc, string title, PageAddPositionEnum position, ImageList imageList, int imageIndex, bool autoHide, bool closeButton, bool dockWithRootParentIfExists);
        /// <summary>
        /// Docks the new page together with dockWithUserControl, which should already have been
        /// added.
        /// </summary>
        void Add(UserControl uc, string title, PageAddPositionEnum position, UserControl dockWithUserControl, ImageList imageList, int ImageListIndex, bool autoHide, bool closeButton);
        /// <summary>
        /// Remove, Set_Title, Get_Title and BringToFront take a control previously added; check
        /// with this first.
        /// </summary>
        bool Exists(UserControl uc);

        /// <summary>
        /// Shows/ Hides as User controls placed at sides are an autohide options: For e.g. where the ToolBox goes to sleep un-til selected... 
        /// </summary>
        void ToggleContentAutoHide(UserControl uc);
        void Remove(UserControl uc);
        void Set_Title(UserControl uc, string text);
        string Get_Title(UserControl uc);
        void PositionTop(UserControl uc, bool positionTop);
        void BringToFront(UserControl uc);

        /// <summary>
        /// Number of dockable pages currently added.
        /// </summary>
        int Count
        {
            get;
        }

        ICollection<UserControl> UserControls
        {
            get;
        }
    }



}
