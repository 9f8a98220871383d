/*
 * Exercises the Primer DataGrid, DataGridMethods and the Primer DataGridView against small
 * in-memory tables, each placed in a form shown through the Ui helper. The nested Grid and View
 * subclasses reach protected members to push mouse-downs, key messages, cell clicks and
 * context-menu requests straight into the controls' handlers, so no real input is needed. Orders
 * builds a two-table DataSet linked by a customer-to-order relation, and OrdersGrid binds its
 * Orders table through a table style whose last two columns are boolean styles. People builds a
 * five-column table and binds it through a BindingSource to a View with its menus turned on. Every
 * test builds its own data and controls.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Primer.Windows.Controls.DataGrid;
using Primer.Windows.Controls.DataGrid.ColumnStyles;
using Primer.Windows.Controls.DataGridViews;
using Primer.Windows.Controls.DataGridViews.DataGridViewColumns;
using Xunit;
using DataGridView = Primer.Windows.Controls.DataGridViews.DataGridView;

namespace Tests
{
	/// <summary>
	/// The Primer DataGrid (filler column, caption count, delete, Enter as Tab, row selection,
	/// boolean column styles), DataGridMethods, and the Primer DataGridView (filters,
	/// freezing, column menu, column kinds, selected rows).
	/// </summary>
	public class PrimerDataGridTests
	{
		/// <summary>
		/// Clicks and keys sent the way the grid receives them.
		/// </summary>
		private class Grid : Primer.Windows.Controls.DataGrid.DataGrid
		{
			/// <summary>
			/// Clicks 3 pixels right of and below the cell's top-left corner, so the point falls
			/// inside the cell and not on its border. Only a mouse-down is sent, with no matching
			/// mouse-up.
			/// </summary>
			public void ClickCell(int row, int column)
			{
				System.Drawing.Rectangle cell = GetCellBounds(row, column);
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, cell.X + 3, cell.Y + 3, 0));
			}

			public void ClickHeader(int column)
			{
				// Takes row 0's bounds and clicks 3 pixels above their top, which lands in the
				// column header just above the first data row, so the grid needs at least one row.
				System.Drawing.Rectangle cell = GetCellBounds(0, column);
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, cell.X + 3, cell.Y - 3, 0));
			}

			public bool Key(Keys key)
			{
				// The message's wParam carries only the key code with the modifiers masked off,
				// while ProcessCmdKey also gets the full key data, so Shift or Control still reach
				// the grid.
				Message msg = Message.Create(Handle, WM_KEYDOWN, (IntPtr)(int)(key & Keys.KeyCode), IntPtr.Zero);
				return ProcessCmdKey(ref msg, key);
			}

			public bool ScrollBarShown
			{
				// Lets the filler-width check subtract the scroll bar's width only when the bar is
				// showing.
				get { return VertScrollBar.Visible; }
			}

			public bool PreKey(Keys key)
			{
				// Unlike Key, this puts the whole key value into wParam and goes through
				// PreProcessMessage; the Delete test uses this path.
				Message msg = Message.Create(Handle, WM_KEYDOWN, (IntPtr)(int)key, IntPtr.Zero);
				return PreProcessMessage(ref msg);
			}
		}

		/// <summary>
		/// Customer 1 is not VIP and customer 2 is. Orders 1 and 3 belong to customer 1 and order 2
		/// to customer 2. Each order's own Vip starts equal to its customer's flag, and the
		/// CustomerOrders relation is what the join column follows.
		/// </summary>
		private static DataSet Orders()
		{
			DataSet ds = new DataSet();
			DataTable customers = ds.Tables.Add("Customers");
			customers.Columns.Add("Id", typeof(int));
			customers.Columns.Add("Vip", typeof(bool));
			customers.Rows.Add(1, false);
			customers.Rows.Add(2, true);
			DataTable orders = ds.Tables.Add("Orders");
			orders.Columns.Add("Id", typeof(int));
			orders.Columns.Add("Name", typeof(string));
			orders.Columns.Add("Done", typeof(bool));
			orders.Columns.Add("CustomerId", typeof(int));
			// The customer's flag joined into the orders, as a query joining the tables gives it.
			orders.Columns.Add("Vip", typeof(bool));
			orders.Rows.Add(1, "Pens", false, 1, false);
			orders.Rows.Add(2, "Paper", true, 2, true);
			orders.Rows.Add(3, "Ink", false, 1, false);
			ds.Relations.Add("CustomerOrders", customers.Columns["Id"], orders.Columns["CustomerId"]);
			return ds;
		}

		/// <summary>
		/// Columns of the resulting style, by index: 0 Id, 1 Name (or the style passed in), 2 Done,
		/// 3 the VIP join column. The tests click and index cells by these numbers. The style's
		/// mapping name "Orders" matches the table's name, which ties the style to the bound table.
		/// </summary>
		private static Grid OrdersGrid(DataSet ds, DataGridColumnStyle name = null)
		{
			Grid grid = new Grid { Dock = DockStyle.Fill, AnchorLastColumn = true, CountInCaption = true, Caption = "Orders" };
			DataGridTableStyle style = DataGridMethods.StandardDataGridTableStyle("Orders", true, true);
			DataGridMethods.AddDataGridTextBoxColumnToDataGridTableStyle(style, "Id", "Id", "", true);
			if (name == null)
			{
				// The "n/a" argument is the text shown for a null Name, as
				// AnEmptyTextCellShowsTheColumnsNullText checks.
				DataGridMethods.AddDataGridTextBoxColumnToDataGridTableStyle(style, "Name", "Name", "n/a", false);
			}
			else
			{
				style.GridColumnStyles.Add(name);
			}
			style.GridColumnStyles.Add(new BooleanColumn("Done", "Done"));
			// This column reads and writes Vip on the parent customer row through CustomerOrders,
			// not the order's own Vip column.
			style.GridColumnStyles.Add(new DataGridJoinBooleanColumn("VIP", "CustomerOrders", "Vip"));
			grid.TableStyles.Add(style);
			grid.DataSource = ds.Tables["Orders"];
			return grid;
		}

		[Fact]
		public void GridFillsCountsSelectsDeletesAndTogglesBooleans()
		{
			DataSet ds = Orders();
			DataTable orders = ds.Tables["Orders"];
			Grid grid = OrdersGrid(ds);
			using (Form form = Ui.Show(grid))
			{
				// The filler column takes the width the other columns leave.
				GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;
				// With AnchorLastColumn set, the shown grid has a last style mapped to
				// IAMANEMPTYCOLUMN, and the bound table has gained a column of that name as well.
				Assert.Equal("IAMANEMPTYCOLUMN", columns[columns.Count - 1].MappingName);
				Assert.NotNull(orders.Columns["IAMANEMPTYCOLUMN"]);
				// Widening the form relays out the grid. The filler must then equal the client
				// width less the other columns and any visible scroll bar; for example, a client
				// width of 500, a bar of 17 and other columns of 300 give a filler of 183.
				form.Width += 100;
				int others = Enumerable.Range(0, columns.Count - 1).Sum(i => columns[i].Width);
				int scrollBar = grid.ScrollBarShown ? SystemInformation.VerticalScrollBarWidth : 0;
				Assert.Equal(grid.ClientSize.Width - scrollBar - others, columns[columns.Count - 1].Width);

				grid.Refresh();
				// With CountInCaption, the total row count in brackets follows the caption text
				// after a refresh; here all 3 orders are counted.
				Assert.Equal("Orders     [3]", grid.CaptionText);

				// Selected rows are counted in the caption and copied out. (Selecting by mouse
				// ends the edit with DataGrid.EndEdit(null, ...), which Mono's grid refuses.)
				grid.Select(0);
				grid.Select(2);
				// GetSelectedRows returns a DataSet whose first table holds the selected rows in
				// row order, here Ids 1 and 3.
				Assert.Equal(new object[] { 1, 3 }, grid.GetSelectedRows().Tables[0].Rows.Cast<DataRow>().Select(r => r["Id"]).ToArray());
				grid.Refresh();
				// The caption now shows selected over total, 2 of 3.
				Assert.Equal("Orders     [2/3]", grid.CaptionText);
				// Without multi-row selection, Shift+arrow does not extend the selection.
				using (Ui.Hold(Keys.Shift))
				{
					// While multi-row selection is allowed, Key returns false and Shift+Down is
					// left to normal handling. Once it is turned off, the grid consumes the key
					// and returns true.
					Assert.False(grid.Key(Keys.Down | Keys.Shift));
					grid.AllowMultipleRowSelect = false;
					Assert.True(grid.Key(Keys.Down | Keys.Shift));
				}
				// GetDataSet returns all 3 rows whatever the selection.
				Assert.Equal(3, grid.GetDataSet().Tables[0].Rows.Count);

				// In two-click mode a click on a selected row toggles the boolean columns; the
				// join column toggles the customer of the order.
				grid.TwoClickMode = true;
				// Row 0 is made both current and selected, since the toggle happens on a click on
				// an already selected row.
				grid.CurrentRowIndex = 0;
				grid.Select(0);
				// Column 2 is Done, so order 1's own Done flips from false to true.
				grid.ClickCell(0, 2);
				Assert.Equal(true, orders.Rows[0]["Done"]);
				// Column 3 is the join column, so the click writes customer 1's Vip and not order
				// 1's.
				grid.ClickCell(0, 3);
				Assert.Equal(true, ds.Tables["Customers"].Rows[0]["Vip"]);
				// Every order of that customer shows the customer's flag.
				Assert.Equal(true, grid[2, 3]);
				// The order's own Vip column stays false, because the join column touches only the
				// customer row.
				Assert.Equal(false, orders.Rows[2]["Vip"]);
				// Done of order 3 is unchanged, because the earlier toggle hit row 0 only.
				Assert.Equal(false, grid[2, 2]);

				// Delete goes to the external handler alone when one is set.
				int deletes = 0;
				// With ExternalDelete on, PreKey reports Delete as handled and the handler runs
				// once, while the table keeps its 3 rows, so the grid itself removes nothing.
				grid.ExternalDelete = true;
				grid.DoExternalDelete += (sender, e) => deletes++;
				// (Without it, the grid asks in a message box.)
				Assert.Null(Ui.Modal(() => Assert.True(grid.PreKey(Keys.Delete))));
				Assert.Equal(1, deletes);
				Assert.Equal(3, orders.Rows.Count);
			}
		}

		[Fact]
		public void EnterMovesLikeTab()
		{
			DataSet ds = Orders();
			Grid grid = OrdersGrid(ds);
			// Enter-as-Tab is set before the form is shown.
			grid.EnterDoTab = true;
			using (Form form = Ui.Show(grid))
			{
				// The form is activated and the grid focused before the current cell is set, and
				// DoEvents runs pending messages before the new cell is read.
				Ui.Activate(form);
				grid.Focus();
				grid.CurrentCell = new DataGridCell(0, 1);
				Assert.True(grid.Key(Keys.Return));
				System.Windows.Forms.Application.DoEvents();
				// From column 1, Enter moves to column 2 of the same row, as Tab would.
				Assert.Equal(new DataGridCell(0, 2), grid.CurrentCell);
			}
		}

		[Fact]
		public void AnEmptyTextCellShowsTheColumnsNullText()
		{
			DataSet ds = Orders();
			// Order 2's Name becomes DBNull, and that is the cell at row 1, column 1.
			ds.Tables["Orders"].Rows[1]["Name"] = DBNull.Value;
			Grid grid = OrdersGrid(ds);
			using (Ui.Show(grid))
			{
				grid.CurrentCell = new DataGridCell(1, 1);
				// The Name column's editing text box shows the null text "n/a" given in
				// OrdersGrid.
				Assert.Equal("n/a", ((System.Windows.Forms.DataGridTextBoxColumn)grid.TableStyles[0].GridColumnStyles[1]).TextBox.Text);
			}
		}

		[Fact]
		public void DataGridMethodsCountRowsAndSizeColumns()
		{
			DataSet ds = Orders();
			Grid grid = OrdersGrid(ds);
			using (Ui.Show(grid))
			{
				// Both counts see the 3 rows of the bound table.
				Assert.Equal(3, DataGridMethods.DataSourceRowsCount(grid));
				Assert.Equal(3, DataGridMethods.GetNumberOfRows(grid));
				grid.CurrentRowIndex = 1;
				// Row index 1 is order 2, so the current row's Name is "Paper".
				Assert.Equal("Paper", DataGridMethods.GetCurrentRow(grid)["Name"]);

				DataGridMethods.AutoSizeGridColumns(grid, "Orders", false);
				GridColumnStylesCollection columns = grid.TableStyles["Orders"].GridColumnStyles;
				// After auto-sizing, the VIP join column (index 3) is 50 wide, the filler (index
				// 4) is 1 and Name has real width.
				Assert.Equal(50, columns[3].Width);
				Assert.Equal(1, columns[4].Width);
				Assert.True(columns[1].Width > 10);
				DataGridMethods.SetSizeGridColumns(grid, "Orders", 1, 77.4f);
				// The fractional width 77.4 ends up as the whole-pixel width 77.
				Assert.Equal(77, columns[1].Width);

				// The grid is disposed, and the following counts run on plain framework DataGrids.
				grid.Dispose();
				ds.Tables["Orders"].DefaultView.RowFilter = "Id > 1";
				System.Windows.Forms.DataGrid other = new System.Windows.Forms.DataGrid { DataSource = ds.Tables["Orders"].DefaultView };
				// Through a view filtered on "Id > 1", only orders 2 and 3 count, and a grid with
				// no DataSource counts 0.
				Assert.Equal(2, DataGridMethods.DataSourceRowsCount(other));
				Assert.Equal(0, DataGridMethods.DataSourceRowsCount(new System.Windows.Forms.DataGrid()));
			}
		}

		/// <summary>
		/// A drop-down column of names, not a boolean one.
		/// </summary>
		private class NameColumn : Primer.Windows.Controls.DataGrid.ColumnStyles.ComboBox
		{
		}

		[Fact]
		public void TwoClickModeTogglesBooleansOnlyOfAnEditableGrid()
		{
			DataSet ds = Orders();
			DataTable orders = ds.Tables["Orders"];
			// NameColumn replaces the Name text column, so column 1 is a drop-down style holding
			// strings.
			Grid grid = OrdersGrid(ds, new NameColumn { MappingName = "Name", HeaderText = "Name" });
			grid.TwoClickMode = true;
			using (Ui.Show(grid))
			{
				grid.CurrentRowIndex = 0;
				grid.Select(0);
				// A click on a drop-down column that holds no boolean goes to the grid's own handling.
				grid.ClickCell(0, 1);
				// The click leaves the name as it was.
				Assert.Equal("Pens", orders.Rows[0]["Name"]);

				// A read-only grid toggles neither kind of boolean column. (The grid's own handling
				// of a click clears the selection.)
				grid.ReadOnly = true;
				grid.Select(0);
				grid.ClickCell(0, 2);
				grid.Select(0);
				grid.ClickCell(0, 3);
				// Done, the order's Vip and the customer's Vip all stay false while ReadOnly is
				// set.
				Assert.Equal(false, orders.Rows[0]["Done"]);
				Assert.Equal(false, orders.Rows[0]["Vip"]);
				Assert.Equal(false, ds.Tables["Customers"].Rows[0]["Vip"]);
			}
		}

		[Fact]
		public void SelectedRowsAndTheDataSetHoldEveryRow()
		{
			DataSet ds = Orders();
			Grid grid = OrdersGrid(ds);
			using (Form form = Ui.Show(grid))
			{
				// A selected row below the ones the grid shows is read too.
				form.Height = 90;
				// DoEvents lets the shrunken form lay out the grid again, so fewer than 3 rows
				// fit.
				System.Windows.Forms.Application.DoEvents();
				Assert.True(grid.VisibleRowCount < 3);
				grid.Select(2);
				// Row index 2 (Id 3) is out of view, yet GetSelectedRows still returns it.
				Assert.Equal(new object[] { 3 }, grid.GetSelectedRows().Tables[0].Rows.Cast<DataRow>().Select(r => r["Id"]).ToArray());

				// A DataSet source gives its table's rows.
				grid.SetDataBinding(ds, "Orders");
				// With a DataSet plus a member name as source, GetDataSet still returns the 3
				// orders in its first table.
				Assert.Equal(3, grid.GetDataSet().Tables[0].Rows.Count);

				// A view counts the rows it shows.
				ds.Tables["Orders"].DefaultView.RowFilter = "Id > 9";
				// The filter "Id > 9" matches no order, so the view is empty and GetCurrentRow
				// gives null.
				grid.DataSource = ds.Tables["Orders"].DefaultView;
				Assert.Null(grid.GetCurrentRow("Orders"));
			}
		}

		[Fact]
		public void CtrlClickOnAHeaderSortsTheRows()
		{
			DataSet ds = Orders();
			DataTable orders = ds.Tables["Orders"];
			Grid grid = OrdersGrid(ds);
			using (Ui.Show(grid))
			{
				using (Ui.Hold(Keys.Control))
				{
					// With Control held, a header click on column 1 (Name) sets the default view's
					// Sort to the bracketed name in ascending order.
					grid.ClickHeader(1);
					Assert.Equal("[Name]", orders.DefaultView.Sort);
					grid.DataSource = orders.DefaultView;
					// Now bound to DefaultView itself, a second Ctrl+click on the same header
					// turns the sort to descending.
					grid.ClickHeader(1);
				}
				Assert.Equal("[Name] DESC", orders.DefaultView.Sort);
			}
		}

		[Fact]
		public void EnterOnTheFirstFullRowGoesToItsHandler()
		{
			DataSet ds = Orders();
			Grid grid = OrdersGrid(ds);
			using (Ui.Show(grid))
			{
				// -1 marks that the event has not been raised.
				int entered = -1;
				grid.FullRowSelectedEnter += row => entered = row;
				grid.CurrentRowIndex = 0;
				grid.Select(0);
				// With row 0 current and fully selected, Return is consumed and
				// FullRowSelectedEnter receives row index 0.
				Assert.True(grid.Key(Keys.Return));
				Assert.Equal(0, entered);
			}
		}

		private class View : DataGridView
		{
			public void CtrlClick(int row, int column)
			{
				using (Ui.Hold(Keys.Control))
				{
					// The click is raised while Control is held, so the view handles it as a
					// Ctrl+click. A row of -1 is the header row in DataGridView's numbering.
					OnCellClick(new DataGridViewCellEventArgs(column, row));
				}
			}

			public ContextMenuStrip MenuFor(int row, int column)
			{
				DataGridViewCellContextMenuStripNeededEventArgs e = new DataGridViewCellContextMenuStripNeededEventArgs(column, row);
				OnCellContextMenuStripNeeded(e);
				// The view may supply a per-cell menu in the event; if it leaves none, its own
				// ContextMenuStrip is returned.
				return e.ContextMenuStrip ?? ContextMenuStrip;
			}
		}

		private static ToolStripItem Item(ContextMenuStrip menu, string name)
		{
			// Searches level by level: first the top items, then the drop-down items of each menu
			// item on the level below. Single needs exactly one match on the first level where the
			// name appears.
			ToolStripItem[] items = menu.Items.Cast<ToolStripItem>().ToArray();
			while (!items.Any(i => i.Name == name))
			{
				items = items.OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).ToArray();
			}
			return items.Single(i => i.Name == name);
		}

		/// <summary>
		/// Three of the four rows are active, and three share the city Oslo, two of which are
		/// active.
		/// </summary>
		private static View People(out DataTable table, out BindingSource source)
		{
			table = new DataTable("People");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("City", typeof(string));
			table.Columns.Add("Born", typeof(DateTime));
			table.Columns.Add("Url", typeof(string));
			table.Columns.Add("Active", typeof(bool));
			table.Rows.Add("Anna", "Oslo", new DateTime(1980, 1, 2), "http://a.example", true);
			table.Rows.Add("Bo", "Lund", new DateTime(1990, 3, 4), "http://b.example", true);
			table.Rows.Add("Cilla", "Oslo", new DateTime(2000, 5, 6), "http://c.example", false);
			table.Rows.Add("Dan", "Oslo", new DateTime(1970, 7, 8), "http://d.example", true);
			View view = new View { Dock = DockStyle.Fill, ShowContextMenu = true, ShowFilterMenu = true, ShowFreezeMenu = true };
			view.AddColumn("Name", "Name", false, true);
			view.AddColumn("City", "City", true, true);
			view.AddCalendarColumn("Born", "Born", false);
			// The link column adds two grid columns, the link at index 3 and a hidden column at
			// index 4 holding Url, so Active lands at index 5.
			view.AddLinkColumn("Home", "Url", true);
			view.AddCheckBoxColumn("Active", "Active", false);
			// The view is bound through its BindingSource property; assigning DataSource directly
			// throws, as DataGridViewColumnsValuesAndSelectedRows shows.
			source = new BindingSource(table, null);
			view.BindingSource = source;
			return view;
		}

		[Fact]
		public void DataGridViewFiltersSortsFreezesAndHidesColumns()
		{
			DataTable table;
			BindingSource source;
			View view = People(out table, out source);
			var events = new System.Collections.Generic.List<FilterDataGridEventArgs>();
			view.FilterChanged += (sender, e) => events.Add(e);
			using (Ui.Show(view))
			{
				view.StaticFilter = "Active = true";
				// The static filter goes straight into the BindingSource's Filter, leaving the 3
				// active rows.
				Assert.Equal("Active = true", source.Filter);
				Assert.Equal(3, view.Rows.Count);

				// Ctrl+click on a cell filters on its value, joined with the static filter.
				events.Clear();
				// Row 0, column 1 is the City of the first active row, Oslo.
				view.CtrlClick(0, 1);
				// The cell filter is ANDed onto the static filter, leaving the two active rows
				// from Oslo.
				Assert.Equal("Active = true AND [City]='Oslo'", source.Filter);
				Assert.Equal(new[] { "Anna", "Dan" }, view.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value).ToArray());
				FilterDataGridEventArgs set = events.Last();
				Assert.Equal(FilterChangeEnum.FilterSet, set.FilterChange);
				Assert.Equal("Oslo", set.Value);
				Assert.Equal(1, set.ColumnIndex);
				Assert.True(view.Columns[1].HeaderCell.Style.Font.Bold);

				// Ctrl+click on a header clears filter and sort; the static filter stays.
				source.Sort = "Born DESC";
				// Row -1 is the header, so this is a Ctrl+click on City's header.
				view.CtrlClick(-1, 1);
				Assert.Equal("Active = true", source.Filter);
				Assert.True(string.IsNullOrEmpty(source.Sort));
				Assert.Equal(FilterChangeEnum.FilterCleared, events.Last().FilterChange);

				// Sorting and freezing from the context menu act on the current cell.
				ContextMenuStrip menu = view.MenuFor(1, 0);
				// (The sort items set BindingSource.Sort to "[Name] DESC", which Mono's
				// BindingSource cannot parse: it looks for a property named "[Name]".)
				view.CurrentCell = view.Rows[0].Cells[0];
				Item(menu, "freezeColumnToolStripMenuItem").PerformClick();
				Item(menu, "freezeRowToolStripMenuItem").PerformClick();
				Assert.True(view.Columns[0].Frozen);
				Assert.True(view.Rows[0].Frozen);
				// A frozen row is also painted PeachPuff.
				Assert.Equal(System.Drawing.Color.PeachPuff, view.Rows[0].DefaultCellStyle.BackColor);

				// The header menu shows and hides columns.
				ContextMenuStrip header = view.MenuFor(-1, 1);
				// The header menu has one item per column, found by its header text and checked
				// while the column is visible.
				ToolStripMenuItem city = header.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "City");
				Assert.True(city.Checked);
				// A click on a menu item raises the menu's ItemClicked (Mono's PerformClick does not).
				typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(header, new object[] { new ToolStripItemClickedEventArgs(city) });
				// The click hides City and raises FilterChanged with ColumnChanged.
				Assert.False(view.Columns[1].Visible);
				Assert.Equal(FilterChangeEnum.ColumnChanged, events.Last().FilterChange);
			}
		}

		[Fact]
		public void DataGridViewColumnsValuesAndSelectedRows()
		{
			DataTable table;
			BindingSource source;
			View view = People(out table, out source);
			FilterDataGridEventArgs changed = null;
			view.ValueChanged += (sender, e) => changed = e;
			using (Ui.Show(view))
			{
				Assert.IsType<CalendarColumn>(view.Columns[2]);
				// Column kinds by index: 2 calendar, 3 link showing its column text, 4 hidden Url,
				// 5 check box.
				LinkDataGridViewColumn link = Assert.IsType<LinkDataGridViewColumn>(view.Columns[3]);
				Assert.True(link.UseColumnTextForLinkValue);
				Assert.Equal("http://a.example", view.Rows[0].Cells[4].Value);
				Assert.False(view.Columns[4].Visible);
				Assert.IsType<DataGridViewCheckBoxColumn>(view.Columns[5]);
				// The date is formatted as the current culture's short date.
				Assert.Equal(new DateTime(1980, 1, 2).ToShortDateString(), view.Rows[0].Cells[2].FormattedValue);

				// A date is edited as text: under Mono the text box of Mono's text cells takes the
				// calendar's picker's place.
				view.CurrentCell = view.Rows[1].Cells[2];
				Assert.True(view.BeginEdit(false));
				view.EditingControl.Text = new DateTime(1991, 4, 5).ToShortDateString();
				view.NotifyCurrentCellDirty(true);
				view.EndEdit();
				// After EndEdit, the new date is in table row 1, and ValueChanged reported column
				// 2, row 1.
				Assert.Equal(new DateTime(1991, 4, 5), table.Rows[1]["Born"]);
				Assert.Equal(2, changed.ColumnIndex);
				Assert.Equal(1, changed.RowIndex);

				// Setting a check box cell's value directly also raises ValueChanged, with
				// ColumnChanged.
				view.Rows[0].Cells[5].Value = false;
				Assert.Equal(false, changed.Value);
				Assert.Equal(FilterChangeEnum.ColumnChanged, changed.FilterChange);

				source.Position = 2;
				view.ClearSelection();
				view.Rows[1].Selected = true;
				view.Rows[3].Selected = true;
				// GetSelectedDataRow follows the source's current position (row 2), not the
				// selected rows.
				Assert.Equal("Cilla", view.GetSelectedDataRow()["Name"]);
				// GetSelectedDataRows returns the selected rows 1 and 3 in row order.
				Assert.Equal(new object[] { "Bo", "Dan" }, view.GetSelectedDataRows().Select(r => r["Name"]).ToArray());

				Assert.Throws<Exception>(() => view.DataSource = table);
				// After the throw, DataSource is still null.
				Assert.Null(view.DataSource);
			}
		}

		[Fact]
		public void DataGridViewShowsADataErrorWithoutALauncher()
		{
			DataTable table;
			BindingSource source;
			View view = People(out table, out source);
			using (Ui.Show(view))
			{
				view.CurrentCell = view.Rows[1].Cells[2];
				Assert.True(view.BeginEdit(false));
				view.EditingControl.Text = "no date";
				view.NotifyCurrentCellDirty(true);
				// The text "no date" can't become a DateTime, and EndEdit brings up a modal
				// window, which a non-null Ui.Modal result stands for.
				Assert.NotNull(Ui.Modal(() => view.EndEdit()));
			}
		}

		[Fact]
		public void DataGridViewSwitchesSelectionOnAnEmptyGrid()
		{
			DataTable table;
			BindingSource source;
			View view = People(out table, out source);
			// The settings menu is turned on and every row is cleared before showing, so the menu
			// is built for a grid with no rows.
			view.ShowSettingsMenu = true;
			table.Rows.Clear();
			using (Ui.Show(view))
			{
				ToolStripItem fullRow = Item(view.MenuFor(0, 0), "fullRowSelectToolStripMenuItem");
				fullRow.PerformClick();
				// The first click turns the full-row mode off (CellSelect), and the second turns
				// it back on.
				Assert.Equal(DataGridViewSelectionMode.CellSelect, view.SelectionMode);
				fullRow.PerformClick();
				Assert.Equal(DataGridViewSelectionMode.FullRowSelect, view.SelectionMode);
			}
		}

		[Fact]
		public void DataGridViewMenuFlagsTurnedOnAreSaved()
		{
			View view = new View();
			foreach (string name in new[] { "ShowContextMenu", "ShowFilterMenu", "ShowFreezeMenu", "ShowPrintMenu", "ShowSettingsMenu" })
			{
				System.ComponentModel.PropertyDescriptor flag = System.ComponentModel.TypeDescriptor.GetProperties(view)[name];
				flag.SetValue(view, true);
				// A flag set to true through its PropertyDescriptor must report that its value
				// should be serialized.
				Assert.True(flag.ShouldSerializeValue(view), name);
			}
		}
	}
}
