/*
 * Drives the record browser and its search dialog on shown forms. Buttons are clicked by name,
 * then the browser's row index, its action events and the dialog's title are checked. The search
 * form counts matches for the typed text in a column under the chosen match mode, moves the
 * browser through them, and closes itself once the data no longer fits. The base user control's
 * browse buttons are also tested, along with how the field control lays out and follows the shared
 * font.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Primer.Windows.Forms;
using Primer.Windows.UserControls;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The record browser, the search dialog over it, and the user controls built on them.
	/// </summary>
	public class PrimerUserControlsTests
	{
		/// <summary>
		/// Builds a one-table data set whose Id equals each name's position, so row index and Id
		/// agree.
		/// </summary>
		private static DataSet Names(params string[] names)
		{
			DataSet ds = new DataSet();
			DataTable table = ds.Tables.Add("People");
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("Name", typeof(string));
			for (int i = 0; i < names.Length; i++)
			{
				table.Rows.Add(i, names[i]);
			}
			return ds;
		}

		private static Control Find(Control parent, string name)
		{
			// Searches the whole control tree, and Single throws if the name is missing or
			// repeated, so a renamed control fails the test here.
			return parent.Controls.Find(name, true).Single();
		}

		[Fact]
		public void SearchFormMovesTheBrowserToEachMatch()
		{
			Browser browser = new Browser { DataSet = Names("Anna", "Bertil", "Annika", "Sven", "Hanna") };
			List<ClickTypeEventEnum> actions = new List<ClickTypeEventEnum>();
			// Records each action's click type so the test can check that searching raises MoveTo
			// and no other navigation.
			browser.onAction += (sender, e) => actions.Add(((BrowserClicked)e).ClickType);
			using (Form owner = Ui.Show(browser))
			using (SearchForm search = new SearchForm(browser, "Name"))
			{
				search.Show();
				Button next = (Button)Find(search, "sökNästaButton");
				Button previous = (Button)Find(search, "sökTidigareButton");
				// In the default mode "An" matches rows 0 and 2 of the five, so the title shows
				// the count [2].
				Find(search, "textBox1").Text = "An";
				Assert.Equal("Sök (Name): [2]", search.Text);

				// The first click goes to the first match and the second to the next. At the last
				// match the title shows position/count and next is disabled.
				next.PerformClick();
				Assert.Equal(0, browser.RowIndex);
				next.PerformClick();
				Assert.Equal(2, browser.RowIndex);
				Assert.Equal("Sök (Name): [2/2]", search.Text);
				Assert.False(next.Enabled);
				previous.PerformClick();
				Assert.Equal(0, browser.RowIndex);
				Assert.Equal(new[] { ClickTypeEventEnum.MoveTo, ClickTypeEventEnum.MoveTo, ClickTypeEventEnum.MoveTo }, actions.ToArray());

				((RadioButton)Find(search, "InnehållerRadioButton")).Checked = true;
				// In contains mode "nn" matches rows 0, 2 and 4.
				Find(search, "textBox1").Text = "nn";
				Assert.Equal("Sök (Name): [3]", search.Text);
				((RadioButton)Find(search, "SlutarMedRadioButton")).Checked = true;
				// In ends-with mode "na" matches rows 0 and 4, so two clicks of next land on row
				// 4.
				Find(search, "textBox1").Text = "na";
				Assert.Equal("Sök (Name): [2]", search.Text);
				next.PerformClick();
				next.PerformClick();
				Assert.Equal(4, browser.RowIndex);
				Find(search, "textBox1").Text = "x";
				// With no match the title shows the no-records text in place of a count.
				Assert.Equal("Sök (Name): Det finns inga poster.", search.Text);
			}
		}

		[Fact]
		public void SearchFormClosesWhenTheBrowsersDataNoLongerMatches()
		{
			Browser browser = new Browser { DataSet = Names("Anna", "Bertil", "Annika") };
			using (Form owner = Ui.Show(browser))
			using (SearchForm search = new SearchForm(browser, "Name"))
			{
				search.Show();
				Button next = (Button)Find(search, "sökNästaButton");
				Find(search, "textBox1").Text = "An";
				// The new data set no longer holds the earlier matches, and the next click makes
				// the form close and dispose itself.
				browser.DataSet = Names("Bertil", "Sven");
				next.PerformClick();
				Assert.True(search.IsDisposed);
			}
		}

		[Fact]
		public void BrowserBaseUserControlBrowsesWithItsButtons()
		{
			BrowserBaseUserControl control = new BrowserBaseUserControl();
			Browser browser = control.browser;
			browser.DataSet = Names("a", "b", "c");
			List<ClickTypeEventEnum> actions = new List<ClickTypeEventEnum>();
			browser.onAction += (sender, e) => actions.Add(((BrowserClicked)e).ClickType);
			using (Ui.Show(control))
			{
				// Buttons are taken in the order of the browser's Controls collection. As the
				// recorded actions show, indices 0 to 4 are first, previous, last, next and new
				// record.
				Button[] buttons = browser.Controls.OfType<Button>().ToArray();
				buttons[3].PerformClick();
				Assert.Equal(2, browser.RowIndex);
				buttons[1].PerformClick();
				Assert.Equal(1, browser.RowIndex);
				buttons[0].PerformClick();
				buttons[2].PerformClick();
				// After first and then next the row is 1, and the new-record click leaves it
				// there.
				buttons[4].PerformClick();
				Assert.Equal(1, browser.RowIndex);
				Assert.Equal(new[] { ClickTypeEventEnum.MoveLast, ClickTypeEventEnum.MovePrevious, ClickTypeEventEnum.MoveFirst, ClickTypeEventEnum.MoveNext, ClickTypeEventEnum.NewPost }, actions.ToArray());
				// The label shows the one-based position over the count, so row index 1 of three
				// rows reads "2 / 3".
				Assert.Equal("2 / 3", browser.Controls.OfType<System.Windows.Forms.Label>().Single().Text);
			}
		}

		[Fact]
		public void FieldUserControlShowsCaptionAndValueInTheSharedFont()
		{
			FieldUserControl field = new FieldUserControl();
			// Settings.Font is shared static state, so the earlier font is put back in finally.
			Font oldFont = Primer.Windows.Controls.Settings.Font;
			using (Ui.Show(field))
			{
				try
				{
					field.labelControl.Text = "Name";
					field.textControl.Text = "Anna";
					// The value keeps its distance from the right edge, the caption its place.
					int labelLeft = field.labelControl.Left, valueLeft = field.textControl.Left;
					// Both left edges are taken before the resize so the 100-pixel shift can be
					// measured exactly.
					field.Width += 100;
					Assert.Equal(labelLeft, field.labelControl.Left);
					Assert.Equal(valueLeft + 100, field.textControl.Left);

					Font font = new Font(FontFamily.GenericMonospace, 11f);
					// Setting the shared font reaches controls that already exist, and both parts
					// hold the very same Font instance.
					Primer.Windows.Controls.Settings.Font = font;
					Assert.Same(font, field.labelControl.Font);
					Assert.Same(font, field.textControl.Font);
				}
				finally
				{
					Primer.Windows.Controls.Settings.Font = oldFont;
				}
			}
		}
	}
}
