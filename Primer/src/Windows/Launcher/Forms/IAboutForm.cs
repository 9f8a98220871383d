using System.Drawing;
using System.Windows.Forms;
using Primer.Windows.Launcher;

namespace Primer.Windows.Launcher.Forms
{
	/*----------------------------------------------------------------------*
	 * This is the about box interface used to provide the user
	 * the about box.
	 *----------------------------------------------------------------------*/
    public interface IAboutForm
    {
        /// <summary>
        /// The form hosting the about box.
        /// </summary>
        Form Form
        {
            get; set;
        }

        /// <summary>
        /// showModal true blocks until the about box closes.
        /// </summary>
        void ShowAboutForm(bool showModal);

        /// <summary>
        /// ImagePath and Image both supply the about box picture.
        /// </summary>
        string ImagePath
        {
            get; set;
        }

        Image Image
        {
            get; set;
        }
    }
}
