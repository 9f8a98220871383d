/*
 * Drives Primer's WinForms controls under Mono on an X server: Ui shows controls in a form, closes
 * any modal dialog a step opens, does the window manager's job of activating a window, watches
 * root-window messages, and fakes held modifier keys through Mono's private X11 state. The tests
 * check that controls follow the shared font and flat style from Settings and stop following once
 * disposed, the text box edit menu, read-only mode and clear-all, owner-drawn status bar panels,
 * the numeric text box's filtering and range checks, the multi-select tree's selection, search and
 * checks, and collapsible panels. Settings is static, so tests that change it restore the old
 * values in finally.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Primer.Windows.Controls;
using Primer.Common;
using Primer.Windows.Controls.CollapsiblePanels;
using Primer.Windows.Controls.TextBoxes;
using TextBox = Primer.Windows.Controls.TextBoxes.TextBox;
using Primer.Windows.Controls.TreeView;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Helpers for driving WinForms controls under Mono: a shown form, modal dialogs closed, the
	/// window manager's part where Xvfb has none, and modifier keys held down (Mono reads
	/// Control.ModifierKeys from its X11 keyboard state table).
	/// </summary>
	internal static class Ui
	{
		/// <summary>
		/// The form is handed back for the caller to dispose, which closes it.
		/// </summary>
		public static Form Show(params Control[] controls)
		{
			Form form = new Form { Size = new Size(600, 400) };
			form.Controls.AddRange(controls);
			// A control that fails in showing may say so in a message box.
			Assert.Null(Modal(() => { form.Show(); System.Windows.Forms.Application.DoEvents(); }));
			return form;
		}

		/// <summary>
		/// Makes the form the active window, as a window manager would, so that SendKeys reaches
		/// its focused control.
		/// </summary>
		public static void Activate(Form form)
		{
			// XplatUIX11 is Mono's private X11 backend; its static fields give the display, the
			// root window and the _NET_ACTIVE_WINDOW atom.
			Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			Func<string, IntPtr> field = name => (IntPtr)x11.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			IntPtr window = form.Handle;
			// Replaces (mode 0) the root window's _NET_ACTIVE_WINDOW property with one 32-bit
			// value, this form's window; type 33 is the predefined WINDOW atom.
			XChangeProperty(field("DisplayHandle"), field("RootWindow"), field("_NET_ACTIVE_WINDOW"), (IntPtr)33, 32, 0, ref window, 1);
			form.Activate();
			// Lets the backend process the activation before the caller sends keys.
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// Runs act, which may open a modal dialog: once one shows, read (when given) sees it and
		/// it is closed with result, so that no test waits on a dialog. Gives the dialog, or null
		/// when none showed.
		/// </summary>
		public static Form Modal(Action act, DialogResult result = DialogResult.Cancel, Action<Form> read = null)
		{
			Form dialog = null;
			Exception failure = null;
			// A WinForms timer ticks on the UI thread only while messages are pumped, which a
			// modal dialog's own loop does, so the tick can reach the dialog that act opened.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				// Each tick looks for an open modal form; until one shows, the timer keeps
				// running, and the using block disposes it after act returns.
				timer.Tick += delegate
				{
					dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
					if (dialog == null) return;
					timer.Stop();
					try { if (read != null) read(dialog); }
					catch (Exception e) { failure = e; }
					// Setting DialogResult on a modal form closes it and ends the call that showed
					// it.
					dialog.DialogResult = result;
				};
				timer.Start();
				act();
			}
			// Rethrows after act has returned, keeping the original stack trace.
			if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			return dialog;
		}

		/// <summary>
		/// Runs act and tells whether a window asked the window manager to add the given state,
		/// as a window manager hears it: a _NET_WM_STATE message to the root window.
		/// </summary>
		public static bool AsksForState(string state, Action act)
		{
			// A second X connection of its own, so the events it selects do not pass through
			// Mono's connection.
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			try
			{
				// SubstructureNotifyMask: the messages sent to the root window for its manager.
				XSelectInput(display, XDefaultRootWindow(display), (IntPtr)0x80000);
				// Sends the selection to the server before act runs, so messages sent during act
				// are reported.
				XFlush(display);
				act();
				IntPtr message = XInternAtom(display, "_NET_WM_STATE", false), asked = XInternAtom(display, state, false);
				// A client message: type, serial, send_event, display, window, message type, format,
				// then the action (1 adds) and up to two states.
				IntPtr[] e = new IntPtr[24];
				bool found = false;
				// Drains every queued event; any one matching message is enough, so the result is
				// ORed.
				while (XPending(display) > 0)
				{
					XNextEvent(display, e);
					// Event type 33 is ClientMessage; the checks then match the message type, an
					// add action and the state in either slot.
					found |= (int)(long)e[0] == 33 && e[5] == message && e[7] == (IntPtr)1 && (e[8] == asked || e[9] == asked);
				}
				return found;
			}
			finally
			{
				XCloseDisplay(display);
			}
		}

		[DllImport("libX11")]
		private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);

		[DllImport("libX11")]
		private static extern IntPtr XOpenDisplay(IntPtr name);

		[DllImport("libX11")]
		private static extern int XCloseDisplay(IntPtr display);

		[DllImport("libX11")]
		private static extern IntPtr XDefaultRootWindow(IntPtr display);

		[DllImport("libX11")]
		private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr mask);

		[DllImport("libX11")]
		private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

		[DllImport("libX11")]
		private static extern int XFlush(IntPtr display);

		[DllImport("libX11")]
		private static extern int XPending(IntPtr display);

		[DllImport("libX11")]
		private static extern int XNextEvent(IntPtr display, IntPtr[] e);

		public static IDisposable Hold(Keys modifier)
		{
			// Reaches Mono's private keyboard object, whose key state table Control.ModifierKeys
			// is read from.
			object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")
				.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			byte[] state = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
			// 0x11 and 0x10 are the Control and Shift key codes (Keys.ControlKey and
			// Keys.ShiftKey); any modifier other than Control is held as Shift.
			int key = modifier == Keys.Control ? 0x11 : 0x10;
			// The high bit marks the key as down.
			state[key] = 0x80;
			// Disposing the result clears the entry again, so a using block holds the key only for
			// its body.
			return new Release(() => state[key] = 0);
		}

		private class Release : IDisposable
		{
			private readonly Action action;
			public Release(Action action) { this.action = action; }
			public void Dispose() { action(); }
		}
	}

	/// <summary>
	/// The shared look through the settings manager, the tree view's multi-select, search and
	/// checks, and the collapsible panels.
	/// </summary>
	public class PrimerControlsTests
	{
		[Fact]
		public void ControlsFollowTheSharedFontAndFlatStyle()
		{
			// Saved so the finally block can restore the shared settings for the other tests.
			Font oldFont = Settings.Font;
			FlatStyle oldStyle = Settings.FlatStyle;
			var label = new Primer.Windows.Controls.Labels.Label();
			var linkLabel = new Primer.Windows.Controls.LinkLabels.LinkLabel();
			var groupBox = new Primer.Windows.Controls.GroupBoxes.GroupBox();
			var radioButton = new Primer.Windows.Controls.RadioButtons.RadioButton();
			var statusBar = new Primer.Windows.Controls.StatusBars.StatusBar();
			var textBox = new TextBox();
			// NotificationsEnabled = false keeps this label from following Settings changes.
			var own = new Primer.Windows.Controls.Labels.Label { NotificationsEnabled = false };
			using (Form form = Ui.Show(label, linkLabel, groupBox, radioButton, statusBar, textBox, own))
			{
				try
				{
					Font font = new Font(FontFamily.GenericSerif, 14f);
					Settings.Font = font;
					Settings.FlatStyle = FlatStyle.Flat;

					// Assert.Same requires the very Font instance set on Settings, not an equal
					// copy.
					Assert.All(new Control[] { label, linkLabel, groupBox, radioButton, statusBar, textBox }, c => Assert.Same(font, c.Font));
					Assert.All(new[] { label.FlatStyle, linkLabel.FlatStyle, groupBox.FlatStyle, radioButton.FlatStyle }, s => Assert.Equal(FlatStyle.Flat, s));
					// A control with notifications off keeps what it has.
					Assert.Same(oldFont, own.Font);
					Assert.Equal(oldStyle, own.FlatStyle);
				}
				finally
				{
					Settings.Font = oldFont;
					Settings.FlatStyle = oldStyle;
				}
			}
		}

		[Fact]
		public void DisposedControlsNoLongerFollowTheSharedFont()
		{
			Font oldFont = Settings.Font;
			Control[] controls = { new Primer.Windows.Controls.Labels.Label(), new Primer.Windows.Controls.LinkLabels.LinkLabel(),
				new Primer.Windows.Controls.GroupBoxes.GroupBox(), new Primer.Windows.Controls.RadioButtons.RadioButton(),
				new Primer.Windows.Controls.StatusBars.StatusBar(), new TextBox() };
			foreach (Control control in controls)
			{
				// Disposed before the change, so none of them should receive it.
				control.Dispose();
			}
			try
			{
				Font font = new Font(FontFamily.GenericSerif, 14f);
				Settings.Font = font;
				// No disposed control picks up the new instance.
				Assert.All(controls, c => Assert.NotSame(font, c.Font));
			}
			finally
			{
				Settings.Font = oldFont;
			}
		}

		[Fact]
		public void TextBoxEditMenuDirtyFlagAndClearAll()
		{
			TextBox box = new TextBox();
			EditContextMenu menu = box.EditContextMenu;
			using (Ui.Show(box))
			{
				Assert.False(box.IsDirty);
				// The edit menu is the box's context menu from the start.
				Assert.Same(menu, box.ContextMenuStrip);
				box.Text = "abcdef";
				Assert.True(box.IsDirty);

				box.Select(2, 2);
				// Cutting the selection "cd" from "abcdef" leaves "abef" and puts "cd" on the
				// clipboard.
				menu.cutToolStripMenuItem.PerformClick();
				Assert.Equal("abef", box.Text);
				Assert.Equal("cd", Clipboard.GetText());
				box.Select(0, 0);
				// With nothing selected, Copy takes the whole text, so the clipboard becomes
				// "abef".
				menu.copyToolStripMenuItem.PerformClick();
				Assert.Equal("abef", Clipboard.GetText());
				box.Select(4, 0);
				// Pasting at position 4, the end, gives "abefabef"; undo returns to "abef".
				menu.pasteToolStripMenuItem.PerformClick();
				Assert.Equal("abefabef", box.Text);
				menu.undoToolStripMenuItem.PerformClick();
				Assert.Equal("abef", box.Text);
				menu.pasteToolStripMenuItem.PerformClick();
				// Pastes again so select all has "abefabef" to select before clear empties the
				// box.
				menu.selectAllToolStripMenuItem.PerformClick();
				Assert.Equal("abefabef", box.SelectedText);
				menu.clearToolStripMenuItem.PerformClick();
				Assert.Equal("", box.Text);

				box.Text = "kept";
				box.ReadOnly = true;
				Assert.True(menu.ReadOnlyMode);
				// In read-only mode only the items that leave the text unchanged, Copy and Select
				// All, stay enabled.
				Assert.False(menu.cutToolStripMenuItem.Enabled || menu.pasteToolStripMenuItem.Enabled || menu.clearToolStripMenuItem.Enabled || menu.undoToolStripMenuItem.Enabled);
				Assert.True(menu.copyToolStripMenuItem.Enabled && menu.selectAllToolStripMenuItem.Enabled);
				// Made editable again so that the clear-all below can empty it.
				box.ReadOnly = false;

				// The settings manager's clear-all empties every Primer text box.
				Settings.Invalidate(new ClearAllEventArgs());
				Assert.Equal("", box.Text);
			}
		}

		[Fact]
		public void StatusBarDrawsEachOwnerDrawnPanelsOwnName()
		{
			var statusBar = new Primer.Windows.Controls.StatusBars.StatusBar { ShowPanels = true };
			statusBar.Panels.Add(new StatusBarPanel { Style = StatusBarPanelStyle.OwnerDraw });
			// Only the second panel has a name, so it is the one whose name gets drawn.
			statusBar.Panels.Add(new StatusBarPanel { Name = "Ready", Style = StatusBarPanelStyle.OwnerDraw });
			// A fourth panel takes the colours again from the first.
			statusBar.Panels.Add(new StatusBarPanel { Style = StatusBarPanelStyle.OwnerDraw });
			statusBar.Panels.Add(new StatusBarPanel { Style = StatusBarPanelStyle.OwnerDraw });
			Rectangle ready = Rectangle.Empty;
			int drawn = 0;
			// Keeps the second panel's bounds for the pixel check and counts the draws of the
			// fourth panel.
			statusBar.DrawItem += (sender, e) => { if (e.Index == 1) ready = e.Bounds; if (e.Index == 3) drawn++; };
			using (Ui.Show(statusBar))
			using (Bitmap bitmap = new Bitmap(statusBar.Width, statusBar.Height))
			{
				// Drawing into a bitmap runs the owner-draw path and gives pixels to read.
				statusBar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, statusBar.Size));
				// The fourth panel must be drawn at least once.
				Assert.NotEqual(0, drawn);
				// The second panel's back colour is green; its name is written on it in yellow.
				Assert.Contains(Enumerable.Range(ready.Left, ready.Width).SelectMany(x => Enumerable.Range(ready.Top, ready.Height).Select(y => bitmap.GetPixel(x, y))), c => c.ToArgb() != Color.Green.ToArgb());
			}
		}

		private class Numeric : NumericTextBox
		{
			/// <summary>
			/// Exposes OnKeyPress: true means the key was let through, that is, not marked handled.
			/// </summary>
			public bool Type(char c)
			{
				KeyPressEventArgs e = new KeyPressEventArgs(c);
				OnKeyPress(e);
				return !e.Handled;
			}

			/// <summary>
			/// Sets the text and runs validation; false means validation cancelled.
			/// </summary>
			public bool Validate(string text)
			{
				Text = text;
				System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
				OnValidating(e);
				return !e.Cancel;
			}
		}

		[Fact]
		public void NumericTextBoxKeepsDigitsAndChecksMinValue()
		{
			Numeric box = new Numeric { MinValue = 10 };
			using (Ui.Show(box))
			{
				Assert.True(box.Type('7'));
				Assert.False(box.Type('x'));
				Assert.False(box.Type('-'));
				// Backspace (char 8) is let through, so typed digits can still be deleted.
				Assert.True(box.Type((char)8));

				box.Text = "12-3a4";
				// Text set in code is filtered too: "12-3a4" keeps only its digits, 1234.
				Assert.Equal("1234", box.Text);
				Assert.Equal(1234, box.Value);
				Clipboard.SetText("a5,6");
				box.Select(4, 0);
				// Pasting "a5,6" at the end keeps only 5 and 6, so "1234" becomes "123456".
				box.EditContextMenu.pasteToolStripMenuItem.PerformClick();
				Assert.Equal("123456", box.Text);

				// With MinValue 10, 9 fails, 10 passes, and an empty box passes.
				Assert.False(box.Validate("9"));
				Assert.True(box.Validate("10"));
				Assert.True(box.Validate(""));
			}
		}

		[Fact]
		public void NumericTextBoxChecksMaxValueAndNumbersBeyondTheIntegerRange()
		{
			Numeric box = new Numeric { MinValue = 10 };
			using (Ui.Show(box))
			{
				// Without a MaxValue, a number beyond int range still passes validation.
				Assert.True(box.Validate("99999999999"));
				box.MaxValue = 100;
				Assert.True(box.Validate("100"));
				Assert.False(box.Validate("101"));
				// Once MaxValue is 100, the same number fails, as does 101.
				Assert.False(box.Validate("99999999999"));
			}
		}

		[Fact]
		public void NumericTextBoxValueIsNullWithoutANumberThatFits()
		{
			NumericTextBox box = new NumericTextBox();
			// Value is null for an empty box and for a number too big for int, instead of
			// throwing.
			Assert.Null(box.Value);
			box.Text = "99999999999";
			Assert.Null(box.Value);
		}

		[Fact]
		public void NumericTextBoxRaisesTextChangedAsItIsTyped()
		{
			NumericTextBox box = new NumericTextBox();
			int changes = 0;
			box.TextChanged += (sender, e) => changes++;
			using (Form form = Ui.Show(box))
			{
				// The form must be active for SendKeys to reach the focused box.
				Ui.Activate(form);
				box.Focus();
				SendKeys.SendWait("123");
				Assert.Equal("123", box.Text);
				// One TextChanged per key: three keys, three events.
				Assert.Equal(3, changes);
				Assert.True(box.IsDirty);
			}
		}

		private class Tree : MultiSelectTreeview
		{
			public void ClickOn(TreeNode node)
			{
				// Clicks 2 pixels inside the node's bounds, so the tree's hit test lands on the
				// node.
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0);
				// The tree shows its own failures in a message box.
				Assert.Null(Ui.Modal(() => { OnMouseDown(e); OnMouseUp(e); }));
			}

			public void Press(Keys key)
			{
				Assert.Null(Ui.Modal(() => OnKeyDown(new KeyEventArgs(key))));
			}
		}

		[Fact]
		public void TreeviewSelectsWithCtrlAndShiftFindsAndCascadesChecks()
		{
			Tree tree = new Tree { Dock = DockStyle.Fill, CheckBoxes = true };
			TreeNode root = tree.Nodes.Add("Root");
			// The root is expanded so its children have bounds to click on.
			TreeNode[] kids = Enumerable.Range(0, 5).Select(i => root.Nodes.Add("Item " + i)).ToArray();
			TreeNode grandChild = kids[1].Nodes.Add("Deep item");
			root.Expand();
			using (Ui.Show(tree))
			{
				tree.ClickOn(kids[0]);
				Assert.Equal(new[] { kids[0] }, tree.SelectedNodes);
				// The held Control key makes the click add kids[2] to the selection instead of
				// replacing it.
				using (Ui.Hold(Keys.Control))
				{
					tree.ClickOn(kids[2]);
				}
				Assert.Equal(new[] { kids[0], kids[2] }, tree.SelectedNodes.OrderBy(n => n.Index));
				using (Ui.Hold(Keys.Shift))
				{
					// Shift extends from kids[2], the last node clicked, to kids[4]; kids[0] is
					// filtered out because this test does not check it.
					tree.ClickOn(kids[4]);
				}
				Assert.Equal(new[] { kids[2], kids[3], kids[4] }, tree.SelectedNodes.Where(n => n != kids[0]).OrderBy(n => n.Index));
				// A plain click on a selected node leaves it alone selected.
				tree.ClickOn(kids[3]);
				Assert.Equal(new[] { kids[3] }, tree.SelectedNodes);

				// Lowercase "item" finds "Item 0", so with false the match ignores case and can
				// match anywhere in the text.
				Assert.Same(kids[0], tree.FindTreeNode("item", false, MultiSelectTreeview.SearchDirection.Next));
				Assert.Same(kids[1], tree.FindTreeNode("item", false, MultiSelectTreeview.SearchDirection.Next));
				// Each search continues from the last match, depth first: after kids[1] comes its
				// child "Deep item", before kids[2].
				Assert.Same(grandChild, tree.FindTreeNode("item", false, MultiSelectTreeview.SearchDirection.Next));
				Assert.Null(tree.FindTreeNode("Nothing", true, MultiSelectTreeview.SearchDirection.Next));

				// Checks every descendant, grandChild included.
				tree.ToggleCheckForChildNodes(root, true);
				Assert.True(kids.All(k => k.Checked) && grandChild.Checked);
				tree.ToggleCheckForChildNodes(root, false);
				// Checking grandChild's parents checks kids[1] and root but no siblings, so
				// kids[0] stays unchecked.
				tree.CheckParents(grandChild, true);
				Assert.True(kids[1].Checked && root.Checked);
				Assert.False(kids[0].Checked);
			}
		}

		[Fact]
		public void TreeviewFindsBackwardsAndWrapsToTheLastMatch()
		{
			MultiSelectTreeview tree = new MultiSelectTreeview();
			TreeNode paper = tree.Nodes.Add("Paper"), a4 = tree.Nodes.Add("Paper A4");
			tree.Nodes.Add("Pens");
			TreeNode a3 = tree.Nodes.Add("Paper A3");
			// Next finds "Paper", then "Paper A4"; Previous from there goes back to "Paper".
			Assert.Same(paper, tree.FindTreeNode("Paper", false, MultiSelectTreeview.SearchDirection.Next));
			Assert.Same(a4, tree.FindTreeNode("Paper", false, MultiSelectTreeview.SearchDirection.Next));
			Assert.Same(paper, tree.FindTreeNode("Paper", false, MultiSelectTreeview.SearchDirection.Previous));
			// Previous from the first match wraps to the last match, "Paper A3", skipping "Pens".
			Assert.Same(a3, tree.FindTreeNode("Paper", false, MultiSelectTreeview.SearchDirection.Previous));
		}

		[Fact]
		public void TreeviewEndSelectsTheLastVisibleNode()
		{
			Tree tree = new Tree { Dock = DockStyle.Fill };
			TreeNode first = tree.Nodes.Add("First"), last = tree.Nodes.Add("Last");
			TreeNode child = last.Nodes.Add("Child");
			// Expanded so Child is the last visible node.
			last.Expand();
			using (Ui.Show(tree))
			{
				tree.ClickOn(first);
				tree.Press(Keys.End);
				Assert.Equal(new[] { child }, tree.SelectedNodes);
			}
		}

		[Fact]
		public void CollapsiblePanelCollectionHoldsPanels()
		{
			CollapsiblePanelCollection panels = new CollapsiblePanelCollection();
			CollapsiblePanel first = new CollapsiblePanel { Title = "First", Height = 120 };
			CollapsiblePanel second = new CollapsiblePanel { Title = "Second" };
			panels.Add(second);
			panels.Insert(0, first);

			// Insert at 0 put first ahead of second, which moved to index 1.
			Assert.Same(first, panels.Item(0));
			Assert.Equal(1, panels.IndexOf(second));
			// An index past the end throws IndexOutOfRangeException.
			Assert.Throws<IndexOutOfRangeException>(() => panels.Item(2));

			PanelEventArgs raised = null;
			first.PanelStateChanged += (sender, e) => raised = e;
			using (Ui.Show(first))
			{
				first.PanelState = PanelState.Collapsed;
				Assert.Same(first, raised.CollapsiblePanel);
				// Collapsing shrinks the panel; expanding gives back the height it had, 120.
				Assert.True(first.Height < 120);
				first.PanelState = PanelState.Expanded;
				Assert.Equal(120, first.Height);
			}

			// Removes by index, leaving second at 0.
			panels.Remove(0);
			Assert.Same(second, panels.Item(0));
		}
	}
}
