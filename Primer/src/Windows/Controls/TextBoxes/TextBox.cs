/*
 * Extends the Windows Forms text box with a shared edit context menu, key shortcuts, select-all on
 * focus, a dirty flag and a subscription to the static settings manager. The constructor applies
 * the current settings once, then listens to Settings.Invalidated, where the event-argument type
 * decides whether the box clears, undoes or only refreshes its font. Menu items and key shortcuts
 * go through the same Clear, SelectAll and overridable Undo calls. Dispose must run to detach the
 * box from the static event.
 */
using Primer.Common;
using Primer.Windows.Launcher;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Primer.Windows.Controls.TextBoxes
{
	public class TextBox : System.Windows.Forms.TextBox, IUserControlsSettingsBehaviour
	{
		#region Events

		#endregion
		#region Members

		/// <summary>
		/// Set true by every text change; this class resets it only in the constructor.
		/// </summary>
		public bool IsDirty { get; protected set; }
		protected bool notificationsEnabled = true;
		protected string oldValue = string.Empty;
		public EditContextMenu EditContextMenu = new EditContextMenu();

		#endregion

		#region Constructor
		public TextBox()
		{
			// Called with null arguments, so only the font branch runs.
			OnSettings_Invalidated(this, null);
			//Add Event Handlers.
			Settings.Invalidated += new InvalidatedEventHandler(OnSettings_Invalidated);

			this.KeyPress += new KeyPressEventHandler(OnKeyPress);

			// Edit Context Menu
			this.ContextMenuStrip = EditContextMenu;

			this.EditContextMenu.undoToolStripMenuItem.Click += new System.EventHandler(this.OnUndoToolStripMenuItem_Click);
			this.EditContextMenu.copyToolStripMenuItem.Click += new System.EventHandler(this.OnCopyToolStripMenuItem_Click);
			this.EditContextMenu.cutToolStripMenuItem.Click += new System.EventHandler(this.OnCutToolStripMenuItem_Click);
			this.EditContextMenu.pasteToolStripMenuItem.Click += new EventHandler(OnPasteToolStripMenuItem_Click);
			this.EditContextMenu.selectAllToolStripMenuItem.Click += new System.EventHandler(this.OnSelectAllToolStripMenuItem_Click);
			this.EditContextMenu.clearToolStripMenuItem.Click += new System.EventHandler(this.OnClearToolStripMenuItem_Click);

			this.IsDirty = false;
			// Matches the menu's read-only mode to ReadOnly from the start; the ReadOnlyChanged
			// handler keeps it matched afterwards.
			this.EditContextMenu.ReadOnlyMode = this.ReadOnly;
			this.ReadOnlyChanged += OnTextBox_ReadOnlyChanged;
		}
		void OnClearToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.ReadOnly)
			{
				Clear();
			}
		}
		void OnTextBox_ReadOnlyChanged(object sender, EventArgs e)
		{
			this.EditContextMenu.ReadOnlyMode = this.ReadOnly;
		}
		#endregion

		#region Protected methods

		protected void OnPasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			IDataObject iData = Clipboard.GetDataObject();
			// Pastes only when the clipboard holds text.
			if (iData.GetDataPresent(DataFormats.Text))
			{
				this.Paste();
			}
		}
		protected void OnSelectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(this.Text))
			{
				SelectAll();
			}
		}
		protected void OnCutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.Text.Length == 0)
			{
				return;
			}

			if (this.SelectedText.Length > 0)
			{
				oldValue = this.Text;
				Clipboard.SetText(this.SelectedText);
				// Keeps the text before and after the selection: "abcdef" with SelectionStart 2
				// and length 2 becomes "ab" + "ef" = "abef".
				this.Text = this.Text.Substring(0, this.SelectionStart) + this.Text.Substring(this.SelectionStart + this.SelectionLength, this.Text.Length - (SelectionStart + SelectedText.Length));
			}
			else
			{
				// With no selection the whole text is cut.
				oldValue = this.Text;
				Clipboard.SetText(this.Text);
				this.Text = string.Empty;
			}
		}

		private void OnCopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.Text))
			{
				if (this.SelectionLength > 0)
				{
					Clipboard.SetText(this.SelectedText);
				}
				else
				{
					Clipboard.SetText(this.Text);
				}
			}
		}

		protected virtual void OnUndoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Undo();
		}

		#endregion

		#region Virtual methods

		#endregion

		#region Event Handlers


		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (oldValue != Text)
			{
				oldValue = Text;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			IsDirty = true;
		}

		/// <summary>
		/// A separate virtual method wired to the KeyPress event, not an override of the base
		/// OnKeyPress; each shortcut needs Control as the only modifier.
		/// </summary>
		protected virtual void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if ((Control.ModifierKeys == Keys.Control) && (e.KeyChar == 'A'))
			{
				this.SelectAll();
			}

			if ((Control.ModifierKeys == Keys.Control) && (e.KeyChar == 'Z'))
			{
				this.Undo();
			}
			if ((Control.ModifierKeys == Keys.Control) && (e.KeyChar == '0'))
			{
				this.Clear();
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Selects all on focus only when nothing is already selected.
			if (Text.Length > 0 && this.SelectedText == string.Empty)
			{
				this.SelectAll();
			}

			base.OnGotFocus(e);
		}

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			// Exact type checks, so subclasses of ClearAllEventArgs or CancelEventArgs match
			// neither branch.
			if (e != null && e.GetType() == typeof(ClearAllEventArgs))
			{
				this.Clear();
			}
			else
			{
				if (NotificationsEnabled)
				{
					this.Font = Primer.Windows.Controls.Settings.Font;
				}

				if (e != null && e.GetType() == typeof(CancelEventArgs))
				{
					this.Undo();
				}
			}
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Hides the base Undo with a virtual method, so subclasses can change what the menu,
		/// Ctrl+Z and a CancelEventArgs notification do.
		/// </summary>
		protected virtual void Undo()
		{
			base.Undo();
		}

		#endregion

		#region Overridden properties

		/// <summary>
		/// Gets / sets the option allowing flags for current font property
		/// </summary>
		public virtual bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}
		#endregion

		#region Overriden Methods

		protected override void Dispose(bool disposing)
		{
			// Takes the box off the settings manager's static event, which would otherwise keep it
			// alive and keep calling it.
			if (disposing)
			{
				Settings.Invalidated -= new InvalidatedEventHandler(OnSettings_Invalidated);
			}
			base.Dispose(disposing);
		}

		#endregion

	}
}
