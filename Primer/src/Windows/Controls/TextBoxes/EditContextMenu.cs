using System.Windows.Forms;

namespace Primer.Windows.Controls.TextBoxes
{
	/// <summary>
	/// The edit context menu of the Primer text boxes: undo, cut, copy, paste, clear and select all.
	/// The text box handles the clicks; in read-only mode only copy and select all stay enabled.
	/// </summary>
	public class EditContextMenu : ContextMenuStrip
	{
		#region Members

		public ToolStripMenuItem undoToolStripMenuItem = new ToolStripMenuItem("&Undo");
		public ToolStripMenuItem cutToolStripMenuItem = new ToolStripMenuItem("Cu&t");
		public ToolStripMenuItem copyToolStripMenuItem = new ToolStripMenuItem("&Copy");
		public ToolStripMenuItem pasteToolStripMenuItem = new ToolStripMenuItem("&Paste");
		public ToolStripMenuItem clearToolStripMenuItem = new ToolStripMenuItem("C&lear");
		public ToolStripMenuItem selectAllToolStripMenuItem = new ToolStripMenuItem("Select &all");
		private bool readOnlyMode = false;

		#endregion

		#region Constructor

		public EditContextMenu()
		{
			this.Items.AddRange(new ToolStripItem[] {
				this.undoToolStripMenuItem,
				new ToolStripSeparator(),
				this.cutToolStripMenuItem,
				this.copyToolStripMenuItem,
				this.pasteToolStripMenuItem,
				this.clearToolStripMenuItem,
				new ToolStripSeparator(),
				this.selectAllToolStripMenuItem});
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets whether the menu serves a read-only text box: the items that change the text
		/// are disabled.
		/// </summary>
		public bool ReadOnlyMode
		{
			get { return readOnlyMode; }
			set
			{
				readOnlyMode = value;
				this.undoToolStripMenuItem.Enabled = !value;
				this.cutToolStripMenuItem.Enabled = !value;
				this.pasteToolStripMenuItem.Enabled = !value;
				this.clearToolStripMenuItem.Enabled = !value;
			}
		}

		#endregion
	}
}
