/*
 * Extends the WinForms DataGridView with filtering and sorting, an optional right-click menu, a
 * column chooser on the header, frozen rows and columns, and paged printing. Each column's filter
 * term is stored in its Tag, and the Filter getter joins those terms with StaticFilter. The Filter
 * setter pushes the result to the BindingSource, which is why code that changes a Tag then
 * reassigns Filter = Filter. The data source must be a BindingSource: OnDataSourceChanged rejects
 * anything else, and the sort, filter and selected-row helpers all cast to it. Menu items are
 * built lazily from the Show flags, and printing resets its state in BeginPrint before PrintPage
 * draws page after page.
 */
namespace Primer.Windows.Controls.DataGridViews
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using Primer.Common;
	using Primer.Common.Globalization.Language;
	using Primer.Drawing;
	using Primer.Windows.Controls.DataGridViews.DataGridViewColumns;
	using Application = Primer.Windows.Application;

	/// <summary>
	/// Grid control that requires a BindingSource data source and keeps column filter terms in the
	/// columns' Tag values.
	/// </summary>
	public class DataGridView : System.Windows.Forms.DataGridView
	{
		/// <summary>
		/// Static, so every grid instance shares this one lock; only anchorColumn takes it.
		/// </summary>
		private static object lockObject = new object();
		/// <summary>
		/// Ascending is 1, so Descending is 2; AddToSort only checks whether the value equals
		/// Ascending.
		/// </summary>
		private enum OrderByEnum { Ascending = 1, Descending };
		/// <summary>
		/// Cached BindingSource.Count, refreshed by HandleNewDataSource each time a data source is
		/// handled.
		/// </summary>
		private int rowCount = 0;
		/// <summary>
		/// Last mouse-press position in client coordinates, written by both the MouseDown handler
		/// and OnCellMouseDown.
		/// </summary>
		private int x = 0;
		private int y = 0;
		
		/// <summary>
		/// Tag value that marks the filler column added by anchorColumn. Tag also holds filter
		/// terms, so the Filter getter, RemoveFilterAndSort and the column chooser skip any column
		/// whose Tag equals this marker.
		/// </summary>
		public const string ANCHORCOLUMNTAG = "ANCHORCOLUMNNAME";
		public const string FILTERTEXTBOX_NOTVISIBLE = "NOTVISIBLE";

		/// <summary>
		/// Page counter of the current print job; BeginPrint resets it to 1 and PrintPage
		/// increments it at each page break.
		/// </summary>
		private int PageNo = 1;
		/// <summary>
		/// Near-aligned, vertically centred, ellipsis-trimmed format used for header and cell text
		/// when printing; rebuilt in printDoc_BeginPrint.
		/// </summary>
		private StringFormat oStringFormat;
		private StringFormat oStringFormatComboBox;
		/// <summary>
		/// Sum of the widths of the columns GetVisibleColumns returns, used to scale the columns to
		/// the printable width.
		/// </summary>
		private int TotalWidth = 0;
		/// <summary>
		/// Index of the next grid row to print. It carries over between PrintPage calls, so each
		/// page resumes where the last one stopped.
		/// </summary>
		private int nRowPos = 0;
		/// <summary>
		/// True when the next row printed must first be preceded by the title and the column header
		/// band.
		/// </summary>
		private bool NewPage = false;

		/// <summary>
		/// One PrintDocument serves every preview, and its handlers are attached once in the
		/// constructor.
		/// </summary>
		private PrintDocument printDoc;
		/// <summary>
		/// Page settings shared by PageSetup and PrintPreview, so choices made in the setup dialog
		/// apply to the next preview.
		/// </summary>
		private PageSettings storedPageSettings;
		/// <summary>
		/// Print layout of each visible column keyed by its header text, built on page 1 and reused
		/// on later pages; visible columns must have distinct header text or Add throws.
		/// </summary>
		private Dictionary<string, ColumnInfo> colInfoDictionary;
		/// <summary>
		/// Off-screen CheckBox that is sized and checked per cell, then drawn into a bitmap when
		/// printing check-box columns.
		/// </summary>
		private CheckBox oCheckBox;
		/// <summary>
		/// Height used for the next printed row; it starts as the header height and then follows
		/// each row's own Height.
		/// </summary>
		private int rowHeight;
		/// <summary>
		/// Tallest measured header height, used for the header band on every page.
		/// </summary>
		private int colHeight;
		/// <summary>
		/// Filler column created by anchorColumn; it is the column matched by ANCHORCOLUMNTAG.
		/// </summary>
		private DataGridViewTextBoxColumn anchorDataGridViewColumn;
		/// <summary>
		/// Column-chooser menu for the header row, recreated on each header right-click.
		/// </summary>
		private ContextMenuStrip headerContextMenuStrip;

		private ContextMenuStrip contextMenuStrip = new ContextMenuStrip(); // Context menu for the DataGridView
		private bool showContextMenu = false;

		private ToolStripMenuItem filterToolStripMenuItem;
		private ToolStripMenuItem mnuFilterAdd;
		private ToolStripMenuItem mnuFilterRemove;
		private ToolStripMenuItem mnuResetFilterSort;
		private ToolStripSeparator mnuSeparator;
		private ToolStripMenuItem mnuSortAscending;
		private ToolStripMenuItem mnuSortDescending;
		/// <summary>
		/// Read by SetupContextMenu and the mouse-press handlers; changing it has no effect until
		/// the menu is next rebuilt.
		/// </summary>
		private bool showFilterMenu;

		private ToolStripMenuItem freezeToolStripMenuItem;
		private ToolStripMenuItem freezeRowToolStripMenuItem;
		private ToolStripMenuItem freezeColumnToolStripMenuItem;
		private bool showFreezeMenu;

		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem printPreviewToolStripMenuItem;
		private ToolStripMenuItem pageSetupToolStripMenuItem;
		private bool showPrintMenu;

		private ToolStripMenuItem selectionToolStripMenuItem;
		private ToolStripMenuItem fullRowSelectToolStripMenuItem;
		private bool showSettingsMenu;
		/// <summary>
		/// Filter expression ANDed in front of all column filter terms; never null, since the
		/// setter maps null to String.Empty.
		/// </summary>
		private string staticFilter;
		/// <summary>
		/// When true, OnDataBindingComplete adds the Fill filler column after binding, and
		/// GetVisibleColumns leaves unnamed columns out of printing.
		/// </summary>
		private bool anchorLastColumn = false;
		private bool deleteDialog;

		#region EventHandlers

		/// <summary>
		/// Raised after filter, sort, column visibility or width, binding source or row-deletion
		/// changes, with a FilterChangeEnum saying which.
		/// </summary>
		public event FilterChangedEventHandler FilterChanged;

		/// <summary>
		/// Raised from CellValueChanged with the row, column and new value wrapped in
		/// FilterDataGridEventArgs using ColumnChanged.
		/// </summary>
		public event ValueChangedEventHandler ValueChanged;

		#endregion

		#region Constructors

		/// <summary>
		/// Public constructor
		/// </summary>
		public DataGridView()
			: base()
		{
			// Layout stays suspended until the end of the constructor, so the many property
			// changes below do not each relayout the grid.
			this.SuspendLayout();

			this.BackgroundColor = System.Drawing.SystemColors.Control;
			this.BorderStyle = BorderStyle.None;
			this.GridColor = System.Drawing.SystemColors.Control;
			// Fixed 18-pixel rows that users cannot resize; the print layout reads each row's
			// Height, so this also sets printed row height.
			this.RowTemplate.Height = 18;
			this.RowTemplate.Resizable = DataGridViewTriState.False;

			// Set the DataGridView properties
			this.AllowUserToOrderColumns = false;
			// Adding rows stays off. anchorColumn only adds its filler column when
			// AllowUserToAddRows is false.
			this.AllowUserToResizeRows = false;
			this.AllowUserToAddRows = false;
			this.RowHeadersVisible = false;

			//ESTABLISGH THIS ON TABLE's lEVEL
			ShowContextMenu = false;
			ShowFilterMenu = false;
			ShowFreezeMenu = false;
			ShowPrintMenu = false;
			this.ShowSettingsMenu = false;
			// With ShowContextMenu false, this only clears any existing context menu strip.
			// Callers enable the menu by setting the Show flags afterwards, and it is built when
			// the menu is next needed.
			this.SetupContextMenu();
			this.AnchorLastColumn = false;
			DeleteDialog = true;
			this.staticFilter = String.Empty;
			this.AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
			
			// Create a empty DataGridViewContextMenuStrip
			this.ContextMenuStrip = new ContextMenuStrip();

			// Register event handlers
			this.DataError += new DataGridViewDataErrorEventHandler(this.OnDataGridView_DataError);
			// The byte[] value blanking, the right-click bookkeeping and the delete confirmation
			// are all wired here, ahead of any data binding.
			this.CellFormatting += new DataGridViewCellFormattingEventHandler(this.OnDataGridView_CellFormatting);
			this.MouseDown += new MouseEventHandler(this.OnDataGridView_MouseDown);
			this.CellPainting += new DataGridViewCellPaintingEventHandler(this.OnDataGridView_CellPainting);
			this.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.OnDataGridView_UserDeletingRow);
			// Full-row selection is the default; the settings submenu reads this mode when it
			// creates its check item.
			this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.CellContentClick += new DataGridViewCellEventHandler(this.DataGridView_CellContentClick);
			this.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridView_CellValueChanged);
		
			// The BeginPrint handler resets per-job state, so the preview can render the document
			// again, or print it, from the first row each time.
			this.printDoc = new PrintDocument();
			this.printDoc.BeginPrint += new PrintEventHandler(this.printDoc_BeginPrint);
			this.printDoc.PrintPage += new PrintPageEventHandler(this.printDoc_PrintPage);

			this.ResumeLayout();
		}

		#endregion

		#region Print

		/// <summary>
		/// Commits the pending edit on a content click, so a check box or similar cell raises
		/// CellValueChanged at once instead of when the cell loses focus.
		/// </summary>
		private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			this.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		/// <summary>
		/// Forwards each committed cell change to ValueChanged subscribers; any exception,
		/// including one from a subscriber, is written to the trace and not rethrown.
		/// </summary>
		private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				if (this.ValueChanged != null)
				{
					EventsHelper.RaiseEvent(this.ValueChanged, new object[] { this, new FilterDataGridEventArgs( FilterChangeEnum.ColumnChanged, e.RowIndex, e.ColumnIndex, this.Rows[e.RowIndex].Cells[e.ColumnIndex].Value ) });
				}
			}
			catch (Exception ex)
			{
				global::System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Method for showing a print preview
		/// </summary>
		public void PrintPreview()
		{
			// The preview dialog drives printDoc through BeginPrint and then PrintPage until
			// HasMorePages is false.
			PrintPreviewDialog dlg = new PrintPreviewDialog();
			// Settings are created on first use and kept in the field, so margins chosen in
			// PageSetup carry over to later previews.
			if (this.storedPageSettings == null)
			{
				this.storedPageSettings = new PageSettings();
			}

			this.printDoc.DefaultPageSettings = this.storedPageSettings;
			dlg.Document = this.printDoc;
			dlg.ShowDialog();
		}

		/// <summary>
		/// Method for showing the Page Setup dialog
		/// </summary>
		public void PageSetup()
		{
			// The dialog edits the same PageSettings object that PrintPreview later assigns to
			// printDoc, so its changes need no copying back.
			PageSetupDialog pageSetup = new PageSetupDialog();
			if (this.storedPageSettings == null)
			{
				this.storedPageSettings = new PageSettings();
			}

			pageSetup.PageSettings = this.storedPageSettings;
			pageSetup.ShowDialog();
		}

		// Setup all print elements
		private void printDoc_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			// Runs once per print job, before the first PrintPage, and resets every field that
			// PrintPage advances.
			this.oStringFormat = new StringFormat();

			this.oStringFormat.Alignment = StringAlignment.Near;
			this.oStringFormat.LineAlignment = StringAlignment.Center;
			this.oStringFormat.Trimming = StringTrimming.EllipsisCharacter;

			this.oStringFormatComboBox = new StringFormat();

			this.oStringFormatComboBox.LineAlignment = StringAlignment.Center;
			this.oStringFormatComboBox.FormatFlags = StringFormatFlags.NoWrap;
			this.oStringFormatComboBox.Trimming = StringTrimming.EllipsisCharacter;

			this.oCheckBox = new CheckBox();
			// Example: visible columns of width 100, 200 and 100 give a TotalWidth of 400, which
			// PrintPage uses to scale them to the margin width.
			this.TotalWidth = this.GetVisibleColumnsWidth();
			this.PageNo = 1;
			this.NewPage = true;
			this.nRowPos = 0;
		}

		/// <summary>
		/// Called once per page. Page 1 computes the column layout; each call then prints rows from
		/// nRowPos until the next row would cross the bottom margin, and then asks for another
		/// page.
		/// </summary>
		private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Counts the rows printed on this page only, for DrawFooter's page-count estimate.
			int RowsPerPage = 0;
			int rowTop = e.MarginBounds.Top;

			// The layout depends only on the margins and column widths, so it is built once per
			// job and reused for later pages.
			if (this.PageNo == 1)
			{
				// Get Each column width
				this.colInfoDictionary = new Dictionary<string, ColumnInfo>();
				int left = e.MarginBounds.Left;
				ColumnInfo newColumn;
				foreach (DataGridViewColumn column in this.GetVisibleColumns())
				{
					newColumn = new ColumnInfo();
					newColumn.Name = column.HeaderText;
					newColumn.X = left;
					newColumn.Y = e.MarginBounds.Top;
					// Scales each grid width to the margin width. Example: width 100 with
					// TotalWidth 400 and a 700-unit margin gives floor(100 / 400 * 700) = 175.
					newColumn.Width = (int)Math.Floor((double)column.Width / this.TotalWidth * e.MarginBounds.Width);
					// Header height is the header text measured at the printed column width, so
					// wrapped text makes the band taller, plus 11 units of padding.
					newColumn.Height = (int)e.Graphics.MeasureString(column.HeaderText, column.InheritedStyle.Font, newColumn.Width).Height + 11;
					newColumn.Type = column.GetType();
					newColumn.CellStyle = column.InheritedStyle;
					this.colInfoDictionary.Add(newColumn.Name, newColumn);
					left += newColumn.Width;
					// Only the tallest header height is kept, and the first row's height starts
					// from it.
					if (newColumn.Height > colHeight) colHeight = rowHeight = newColumn.Height;
				}
			}

			// Resumes at nRowPos, which survives between calls, so a row that did not fit on one
			// page is printed first on the next.
			while (this.nRowPos < this.Rows.Count)
			{
				DataGridViewRow oRow = this.Rows[this.nRowPos];

				// The check uses the previous row's height as an estimate for the next row. When
				// it would reach the bottom margin, the page ends without advancing nRowPos.
				if (rowTop + rowHeight >= e.MarginBounds.Height + e.MarginBounds.Top)
				{
					this.DrawFooter(e, RowsPerPage);

					this.NewPage = true;
					this.PageNo++;
					e.HasMorePages = true;
					return;
				}
				else
				{
					string cValue;
					// The header is drawn lazily before the first row of each page, so a page
					// break needs no extra bookkeeping beyond setting NewPage.
					if (this.NewPage == true)
					{
						// Draw Header
						e.Graphics.DrawString(this.Name, new Font(this.Font, FontStyle.Bold), Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top - e.Graphics.MeasureString(this.Name, new Font(this.Font, FontStyle.Bold), e.MarginBounds.Width).Height - 13);
						
						// Rows start one header height below the top margin, because rowTop is
						// advanced by rowHeight (set to colHeight here) before the first row is
						// drawn.
						rowTop = e.MarginBounds.Top;
						foreach (ColumnInfo columnInfo in this.colInfoDictionary.Values)
						{
							e.Graphics.FillRectangle(new SolidBrush(Color.LightGray), new Rectangle(columnInfo.X, columnInfo.Y, columnInfo.Width, this.colHeight));
							e.Graphics.DrawRectangle(Pens.Black, new Rectangle(columnInfo.X, columnInfo.Y, columnInfo.Width, this.colHeight));

							e.Graphics.DrawString(columnInfo.Name, columnInfo.CellStyle.Font, new SolidBrush(columnInfo.CellStyle.ForeColor), new RectangleF(columnInfo.X, columnInfo.Y, columnInfo.Width, this.colHeight), this.oStringFormat);
						}

						this.NewPage = false;
						// Makes the first row start one header height down, below the band just
						// drawn.
						this.rowHeight = this.colHeight;
					}

					rowTop += this.rowHeight;

					// Draw Columns
					foreach (DataGridViewCell cell in oRow.Cells)
					{
						// Cells of columns left out of the layout, such as hidden columns, are
						// skipped.
						if (this.colInfoDictionary.ContainsKey(cell.OwningColumn.HeaderText))
						{
							ColumnInfo columnInfo = this.colInfoDictionary[cell.OwningColumn.HeaderText];
							// The current row's own height is used both for drawing it and for the
							// next page-break check.
							this.rowHeight = cell.OwningRow.Height;

							// Combo-box cells print EditedFormattedValue, the text the cell shows,
							// rather than the underlying Value; subclasses one level deep are
							// matched through BaseType.
							if (columnInfo.Type == typeof(DataGridViewComboBoxColumn) || columnInfo.Type.BaseType == typeof(DataGridViewComboBoxColumn))
							{
								if (((DataGridViewComboBoxCell)cell).EditedFormattedValue == null)
								{
									cValue = "";
								}
								else
								{
									cValue = ((DataGridViewComboBoxCell)cell).EditedFormattedValue.ToString();
								}
								e.Graphics.DrawString(cValue, cell.InheritedStyle.Font, new SolidBrush(cell.InheritedStyle.ForeColor), new RectangleF(columnInfo.X + 1, rowTop, columnInfo.Width - 1, rowHeight - 2), this.oStringFormat);
							}
							else if (columnInfo.Type == typeof(DataGridViewCheckBoxColumn) || columnInfo.Type.BaseType == typeof(DataGridViewCheckBoxColumn))
							{
								// The check box is at most 14 by 14 and shrinks to fit a narrower
								// column or a shorter row.
								int cbWidth = 14;
								if (columnInfo.Width < cbWidth)
								{
									cbWidth = columnInfo.Width;
								}
								int cbHeight = 14;
								if (this.rowHeight < cbHeight)
								{
									cbHeight = this.rowHeight;
								}
								this.oCheckBox.Size = new Size(cbWidth, cbHeight);
								this.oCheckBox.Checked = (bool)((DataGridViewCheckBoxCell)cell).FormattedValue;
								Bitmap b = new Bitmap(columnInfo.Width, this.rowHeight);
								Graphics tempG = Graphics.FromImage(b);
								tempG.FillRectangle(Brushes.White, new Rectangle(0, 0, b.Width, b.Height));
								// The control is rendered centred into a white bitmap the size of
								// the cell and then drawn at the cell position.
								this.oCheckBox.DrawToBitmap(b, new Rectangle((b.Width - this.oCheckBox.Width) / 2, (b.Height - this.oCheckBox.Height) / 2, this.oCheckBox.Width, this.oCheckBox.Height));
								e.Graphics.DrawImage(b, new Point(columnInfo.X, rowTop));
							}
							else
							{
								// Other cells print Value.ToString() rather than the formatted
								// value, so column format strings do not apply here; null prints
								// as empty text.
								if (cell.Value == null)
								{
									cValue = "";
								}
								else
								{
									cValue = cell.Value.ToString();
								}
								e.Graphics.DrawString(cValue, cell.InheritedStyle.Font, new SolidBrush(cell.InheritedStyle.ForeColor), new RectangleF(columnInfo.X + 1, rowTop, columnInfo.Width - 1, rowHeight - 2), this.oStringFormat);
							}

							e.Graphics.DrawRectangle(Pens.Black, new Rectangle(columnInfo.X, rowTop, columnInfo.Width, rowHeight));
						}
					}

					this.nRowPos++;
					RowsPerPage++;
				}
			}
			
			// All rows are printed, so the footer is drawn and the job ends.
			this.DrawFooter(e, RowsPerPage);

			e.HasMorePages = false;
		}

		/// <summary>
		/// Draws the current date and time at the left and a centred "page / pages" label, 30 units
		/// below the bottom margin.
		/// </summary>
		private void DrawFooter(PrintPageEventArgs e, int RowsPerPage)
		{
			// Guards the division below when a page printed no rows.
			if (RowsPerPage == 0) RowsPerPage = 1;
			
			// The page total is estimated from this page's row count. Example: 95 rows with 40 on
			// page 1 gives ceil(95 / 40) = 3, so "1 / 3".
			string cPageNo = this.PageNo.ToString() + " / " + Math.Ceiling(Convert.ToDouble(this.Rows.Count) / RowsPerPage).ToString();

			e.Graphics.DrawString(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), this.Font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top + e.MarginBounds.Height + 30);
			e.Graphics.DrawString(cPageNo, this.Font, Brushes.Black, e.MarginBounds.Left + (e.MarginBounds.Width - e.Graphics.MeasureString(cPageNo, this.Font, e.MarginBounds.Width).Width) / 2, e.MarginBounds.Top + e.MarginBounds.Height + 30);
		}
		#endregion

		#region Context menu

		/// <summary>
		/// Builds a new header menu each time, so its check marks reflect the columns' current
		/// Visible state.
		/// </summary>
		protected virtual void SetupHeaderContextMenu()
		{
			this.headerContextMenuStrip = new ContextMenuStrip();
			this.headerContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.HeaderMenuItemClicked);
			this.SetupColumnsContextMenu();
		}

		/// <summary>
		/// Method for dynamically setup the columns context menu
		/// </summary>
		protected virtual void SetupColumnsContextMenu()
		{
			// Add a menuItem for each column
			foreach (DataGridViewColumn oColumn in this.Columns)
			{
				// Binary columns are hidden by OnDataBindingComplete and are not offered in the
				// chooser.
				if (oColumn.ValueType == typeof(byte[])) continue;

				// Skip Anchor Column
				if (Convert.ToString(oColumn.Tag) == ANCHORCOLUMNTAG) continue;
				
				ToolStripMenuItem oItem = (ToolStripMenuItem)this.headerContextMenuStrip.Items.Add(oColumn.HeaderText);
				// The Tag keeps the DataPropertyName. HeaderMenuItemClicked uses it when the item
				// text does not match a column Name.
				oItem.Tag = oColumn.DataPropertyName;
				oItem.CheckOnClick = true;
				// Checked mirrors visibility; CheckOnClick flips the mark as the click toggles the
				// column.
				oItem.Checked = oColumn.Visible;
				this.headerContextMenuStrip.Items.Add(oItem);
			}
		}

		#region ShowContextMenu

		/// <summary>
		/// Set or get whether the DataGridView shows the extended right click context menu.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Set or get whether the DataGridView shows the extended right click context menu.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool ShowContextMenu
		{
			get { return this.showContextMenu; }
			set { this.showContextMenu = value; }
		}

		/// <summary>
		/// Brings the context menu in line with the Show flags. It runs from the constructor, on
		/// every ContextMenuStrip change, and each time a cell menu is needed. Submenus are built
		/// once and added or removed; the menu is dropped entirely when ShowContextMenu is false.
		/// </summary>
		protected virtual void SetupContextMenu()
		{
			// Setup context menu
			if (this.ShowContextMenu)
			{
				// A missing strip is created first. The assignment re-enters this method through
				// OnContextMenuStripChanged, and the Contains checks in the setup methods keep
				// items from being added twice.
				if (this.ContextMenuStrip == null) this.ContextMenuStrip = new ContextMenuStrip();

				if (this.ShowFilterMenu)
				{
					this.SetupFilterContextMenu();
				}
				else if (this.ContextMenuStrip != null && this.ContextMenuStrip.Items.Contains(this.filterToolStripMenuItem))
				{
					this.ContextMenuStrip.Items.Remove(this.filterToolStripMenuItem);
				}

				if (this.ShowFreezeMenu)
				{
					this.SetupFreezeContextMenu();
				}

				if (this.ShowPrintMenu)
				{
					this.SetupPrintContextMenu();
				}
				else if (this.ContextMenuStrip != null && this.ContextMenuStrip.Items.Contains(this.printToolStripMenuItem))
				{
					this.ContextMenuStrip.Items.Remove(this.printToolStripMenuItem);
				}

				if (this.ShowSettingsMenu)
				{
					this.SetupSelectionContextMenu();
				}
				else if (this.ContextMenuStrip != null && this.ContextMenuStrip.Items.Contains(this.selectionToolStripMenuItem))
				{
					this.ContextMenuStrip.Items.Remove(this.selectionToolStripMenuItem);
				}
			}
			else if (this.ContextMenuStrip != null)
			{
				// Setting null re-enters this method once through OnContextMenuStripChanged, where
				// the null check stops it.
				this.ContextMenuStrip = null;
			}
		}
		#endregion ShowContextMenu

		#region ShowFilterMenu

		/// <summary>
		/// Set or get whether the DataGridView shows the filter menu in the context menu.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Set or get whether the DataGridView shows the filter menu in the context menu.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public virtual bool ShowFilterMenu
		{
			get { return this.showFilterMenu; }
			set { this.showFilterMenu = value; }
		}

		/// <summary>
		/// Method for setup the filter context menu
		/// </summary>
		protected virtual void SetupFilterContextMenu()
		{
			// The filter submenu is built on first use and then reused; later calls only re-add it
			// if the strip lacks it.
			if (this.ShowFilterMenu)
			{
				if (this.filterToolStripMenuItem == null)
				{
					this.SetupFilterContextMenuDropDownItems();

					// The text comes from the Phrases label table, so menu text follows the
					// application's language.
					this.filterToolStripMenuItem = new ToolStripMenuItem(Primer.Common.Globalization.Language.Phrases.Labels.FILTER.Text());
					this.filterToolStripMenuItem.Image = Primer.Drawing.Icons.Icon16x16.Search1.ToBitmap();
					
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuFilterAdd);
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuFilterRemove);
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuResetFilterSort);
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuSeparator);
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuSortAscending);
					this.filterToolStripMenuItem.DropDownItems.Add(this.mnuSortDescending);
				}

				if (this.ContextMenuStrip != null && !this.ContextMenuStrip.Items.Contains(this.filterToolStripMenuItem))
				{
					this.ContextMenuStrip.Items.Add(this.filterToolStripMenuItem);
				}
			}
		}

		/// <summary>
		/// Creates the six filter submenu entries and wires Add to AddFiltering, Remove to
		/// OnExcludeByFilter_Click, Reset to RemoveFilterAndSort, and the sort items to AddToSort.
		/// </summary>
		private void SetupFilterContextMenuDropDownItems()
		{
			this.mnuFilterAdd = new ToolStripMenuItem();
			this.mnuFilterRemove = new ToolStripMenuItem();
			this.mnuResetFilterSort = new ToolStripMenuItem();
			this.mnuSeparator = new ToolStripSeparator();
			this.mnuSortAscending = new ToolStripMenuItem();
			this.mnuSortDescending = new ToolStripMenuItem();

			this.mnuFilterAdd.Name = "filterToolStripMenuItem";
			this.mnuFilterAdd.Size = new System.Drawing.Size(198, 22);
			this.mnuFilterAdd.Text = Primer.Common.Globalization.Language.Phrases.Labels.FILTER_SELECTION.Text();
			this.mnuFilterAdd.Click += new EventHandler(this.AddFiltering);

			this.mnuFilterRemove.Name = "filtreraBortMarkeringToolStripMenuItem";
			this.mnuFilterRemove.Size = new System.Drawing.Size(198, 22);
			this.mnuFilterRemove.Text = Primer.Common.Globalization.Language.Phrases.Labels.FILTER_REMOVESELECTION.Text();
			this.mnuFilterRemove.Click += new EventHandler(this.OnExcludeByFilter_Click);

			this.mnuResetFilterSort.Name = "taBortFiltersorteringToolStripMenuItem";
			this.mnuResetFilterSort.Size = new System.Drawing.Size(198, 22);
			this.mnuResetFilterSort.Text = Primer.Common.Globalization.Language.Phrases.Labels.FILTER_REMOVEFILTERANDSORT.Text();
			this.mnuResetFilterSort.Click += new EventHandler(this.RemoveFilterAndSort);

			this.mnuSeparator.Name = "toolStripMenuItem1";
			this.mnuSeparator.Size = new System.Drawing.Size(195, 6);

			this.mnuSortAscending.Name = "sorteraStigandeToolStripMenuItem";
			this.mnuSortAscending.Size = new System.Drawing.Size(198, 22);
			this.mnuSortAscending.Text = Primer.Common.Globalization.Language.Phrases.Labels.SORT_ASCENDING.Text();
			this.mnuSortAscending.Click += new EventHandler(this.AddAscendingSort);

			this.mnuSortDescending.Name = "sorteraFallandeToolStripMenuItem";
			this.mnuSortDescending.Size = new System.Drawing.Size(198, 22);
			this.mnuSortDescending.Text = Primer.Common.Globalization.Language.Phrases.Labels.SORT_DESCENDING.Text();
			this.mnuSortDescending.Click += new EventHandler(this.AddDescendingSort);
		}
		#endregion ShowFilterMenu

		#region ShowFreezeMenu

		/// <summary>
		/// Set or get whether the DataGridView shows the freeze menu in the context menu.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Set or get whether the DataGridView shows the freeze menu in the context menu.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public virtual bool ShowFreezeMenu
		{
			get { return this.showFreezeMenu; }
			set { this.showFreezeMenu = value; }
		}

		/// <summary>
		/// Method for setup the freeze context menu
		/// </summary>
		protected virtual void SetupFreezeContextMenu()
		{

			// Built only once; the row and column items are created before the parent so they can
			// be added to it.
			if (this.freezeToolStripMenuItem == null)
			{
				this.SetupFreezeContextMenuDropDownItems();

				this.freezeToolStripMenuItem = new ToolStripMenuItem(Primer.Common.Globalization.Language.Phrases.Labels.FREEZE.Text());
				this.freezeToolStripMenuItem.Image = Primer.Drawing.Icons.Icon16x16.Lock.ToBitmap();

				this.freezeToolStripMenuItem.DropDownItems.Add(this.freezeRowToolStripMenuItem);
				this.freezeToolStripMenuItem.DropDownItems.Add(this.freezeColumnToolStripMenuItem);
			}

			if (this.ContextMenuStrip != null && !this.ContextMenuStrip.Items.Contains(this.freezeToolStripMenuItem))
			{
				this.ContextMenuStrip.Items.Add(this.freezeToolStripMenuItem);
			}
		}

		protected virtual void SetupFreezeContextMenuDropDownItems()
		{
			this.freezeRowToolStripMenuItem = new ToolStripMenuItem();
			this.freezeRowToolStripMenuItem.Name = "freezeRowToolStripMenuItem";
			this.freezeRowToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
			this.freezeRowToolStripMenuItem.Text = Primer.Common.Globalization.Language.Phrases.Labels.ROW.Text();
			this.freezeRowToolStripMenuItem.Click += new EventHandler(this.OnFreezeRowToolStripMenuItem_Click);

			this.freezeColumnToolStripMenuItem = new ToolStripMenuItem();
			this.freezeColumnToolStripMenuItem.Name = "freezeColumnToolStripMenuItem";
			this.freezeColumnToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
			this.freezeColumnToolStripMenuItem.Text = Primer.Common.Globalization.Language.Phrases.Labels.COLUMN.Text();
			this.freezeColumnToolStripMenuItem.Click += new EventHandler(this.OnFreezeColumnToolStripMenuItem_Click);
		}

		/// <summary>
		/// When the current row is already frozen, every row is unfrozen; otherwise the current row
		/// is frozen, which in DataGridView also freezes all rows above it.
		/// </summary>
		protected virtual void OnFreezeRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.CurrentRow.Frozen == true)
			{
				foreach (DataGridViewRow row in this.Rows)
				{
					row.Frozen = false;
				}
			}
			else
			{
				this.CurrentRow.Frozen = !this.CurrentRow.Frozen;
			}
			// Recolours rows so frozen ones stand out.
			this.colorizeRowsAndColumns();
		}

		protected virtual void OnFreezeColumnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Toggles the current cell's column. Freezing a DataGridView column also freezes the
			// columns to its left.
			this.Columns[this.CurrentCell.ColumnIndex].Frozen = !this.Columns[this.CurrentCell.ColumnIndex].Frozen;
			this.colorizeRowsAndColumns();
		}
		#endregion

		#region ShowPrintMenu

		/// <summary>
		/// Set or get whether the DataGridView shows the print menu in the context menu.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Set or get whether the DataGridView shows the print menu in the context menu.")]
		[DefaultValue(false)]
		public virtual bool ShowPrintMenu
		{
			get { return this.showPrintMenu; }
			set { this.showPrintMenu = value; }
		}

		protected virtual void OnPrintPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.PrintPreview();
		}

		protected virtual void OnPageSetupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.PageSetup();
		}

		/// <summary>
		/// Same lazy pattern as the filter menu: the submenu is built once and re-added only when
		/// the strip lacks it.
		/// </summary>
		protected virtual void SetupPrintContextMenu()
		{
			if (this.printToolStripMenuItem == null)
			{
				this.SetupPrintContextMenuDropDownItems();

				this.printToolStripMenuItem = new ToolStripMenuItem(Primer.Common.Globalization.Language.Phrases.Labels.PRINT.Text());
				this.printToolStripMenuItem.Image = Primer.Drawing.Icons.Icon16x16.Printer.ToBitmap();

				this.printToolStripMenuItem.DropDownItems.Add(this.printPreviewToolStripMenuItem);
				this.printToolStripMenuItem.DropDownItems.Add(this.pageSetupToolStripMenuItem);
			}

			if (this.ContextMenuStrip != null && !this.ContextMenuStrip.Items.Contains(this.printToolStripMenuItem))
			{
				this.ContextMenuStrip.Items.Add(this.printToolStripMenuItem);
			}
		}

		protected virtual void SetupPrintContextMenuDropDownItems()
		{
			this.printPreviewToolStripMenuItem = new ToolStripMenuItem();
			this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
			this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
			this.printPreviewToolStripMenuItem.Text = Primer.Common.Globalization.Language.Phrases.Labels.PREVIEW.Text();
			this.printPreviewToolStripMenuItem.Click += new EventHandler(this.OnPrintPreviewToolStripMenuItem_Click);

			this.pageSetupToolStripMenuItem = new ToolStripMenuItem();
			this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
			this.pageSetupToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
			this.pageSetupToolStripMenuItem.Text = Primer.Common.Globalization.Language.Phrases.Labels.SETTINGS.Text();
			this.pageSetupToolStripMenuItem.Click += new EventHandler(this.OnPageSetupToolStripMenuItem_Click);
		}

		#endregion

		#region ShowSettingsMenu

		/// <summary>
		/// Set or get whether the DataGridView shows the settings menu in the context menu.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Set or get whether the DataGridView shows the settings menu in the context menu.")]
		[DefaultValue(false)]
		public virtual bool ShowSettingsMenu
		{
			get
			{
				return showSettingsMenu;
			}
			set
			{
				showSettingsMenu = value;
			}
		}

		/// <summary>
		/// Switches between full-row and single-cell selection and keeps the check mark in step.
		/// The current row is reselected so the change is visible at once.
		/// </summary>
		protected virtual void OnFullRowSelectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
			{
				this.fullRowSelectToolStripMenuItem.Checked = false;
				this.SelectionMode = DataGridViewSelectionMode.CellSelect;
			}
			else
			{
				this.fullRowSelectToolStripMenuItem.Checked = true;
				this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
				if (this.CurrentRow != null) this.CurrentRow.Selected = true;
			}
		}

		/// <summary>
		/// The selection submenu is created once; its check mark is set from SelectionMode at
		/// creation and then updated by the click handler.
		/// </summary>
		protected virtual void SetupSelectionContextMenu()
		{
			if (this.selectionToolStripMenuItem == null)
			{

				this.SetupSelectionContextMenuDropDownItems();

				this.selectionToolStripMenuItem = new ToolStripMenuItem(Primer.Common.Globalization.Language.Phrases.Labels.SETTINGS.Text());
				this.selectionToolStripMenuItem.Image = Primer.Drawing.Icons.Icon16x16.AdminTool.ToBitmap();

				this.selectionToolStripMenuItem.DropDownItems.Add(this.fullRowSelectToolStripMenuItem);
			}

			if (this.ContextMenuStrip != null && !this.ContextMenuStrip.Items.Contains(this.selectionToolStripMenuItem))
			{
				this.ContextMenuStrip.Items.Add(this.selectionToolStripMenuItem);
			}
		}

		protected virtual void SetupSelectionContextMenuDropDownItems()
		{
			this.fullRowSelectToolStripMenuItem = new ToolStripMenuItem();
			this.fullRowSelectToolStripMenuItem.Name = "fullRowSelectToolStripMenuItem";
			this.fullRowSelectToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
			this.fullRowSelectToolStripMenuItem.Text = Primer.Common.Globalization.Language.Phrases.Labels.ROW.Text();
			// The initial check state is taken from the mode at the time the item is built.
			if (this.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
				this.fullRowSelectToolStripMenuItem.Checked = true;
			else
				this.fullRowSelectToolStripMenuItem.Checked = false;
			this.fullRowSelectToolStripMenuItem.Click += new EventHandler(this.OnFullRowSelectToolStripMenuItem_Click);
		}

		#endregion

		/// <summary>
		/// Event handler for Context menu changed
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnContextMenuStripChanged(EventArgs e)
		{
			// Assigning any strip reruns SetupContextMenu. With ShowContextMenu false, that sets
			// the strip back to null, which is how the constructor's empty strip is discarded.
			this.SetupContextMenu();
			base.OnContextMenuStripChanged(e);
		}

		#endregion

		#region DataGridView events

		/// <summary>
		/// Cancels deletion outright when the BindingSource forbids removal. Otherwise, for an
		/// editable grid with DeleteDialog on, the user must answer Yes, and No is the default
		/// button.
		/// </summary>
		protected virtual void OnDataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			if (this.BindingSource != null && this.BindingSource.AllowRemove == false)
			{
				e.Cancel = true;
				return;
			}

			if (this.ReadOnly == false && DeleteDialog)
			{
				if (MessageBox.Show(
						Primer.Common.Globalization.Language.Phrases.Labels.DELETE_ITEM.Text(),
						Primer.Common.Globalization.Language.Phrases.Labels.DELETE.Text(),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2)
				!= DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}

				// Raised before the row is actually removed, since this handler runs while
				// deletion can still be cancelled.
				this.RaiseFilterChangedEvent(FilterChangeEnum.FilterChanged);
			}
		}

		/// <summary>
		/// DataGridView events
		/// </summary>
		/// <param name="e"></param>
		protected override void OnCellContextMenuStripNeeded(DataGridViewCellContextMenuStripNeededEventArgs e)
		{
			Log.Debug("OnCellContextMenuStripNeeded");
			// Row index -1 is the column header row, which gets the column chooser instead of the
			// cell menu.
			if (e.RowIndex == -1)
			{
				this.SetupHeaderContextMenu();
				e.ContextMenuStrip = this.headerContextMenuStrip;
				return;
			}

			// The menu is re-synced with the Show flags just before it opens, so flag changes made
			// after construction take effect here.
			this.SetupContextMenu();
			base.OnCellContextMenuStripNeeded(e);
		}

		private void OnDataGridView_MouseDown(object sender, MouseEventArgs e)
		{
			// A right press outside any data row, such as on a header or empty area, disables the
			// filter, sort and freeze entries; OnCellMouseDown enables them again from the Show
			// flags.
			if (e.Button == MouseButtons.Right)
			{
				// Get current mouse position
				x = e.X;
				y = e.Y;

				if (this.HitTest(x, y).RowIndex == -1)
				{
					// Disable context menu items if clicked outside a row
					if (this.ContextMenuStrip != null)
					{
						if (this.mnuFilterAdd != null) this.mnuFilterAdd.Enabled = false;
						if (this.mnuFilterRemove != null) this.mnuFilterRemove.Enabled = false;
						if (this.mnuSortAscending != null) this.mnuSortAscending.Enabled = false;
						if (this.mnuSortAscending != null) this.mnuSortDescending.Enabled = false;
						if (this.freezeToolStripMenuItem != null) this.freezeToolStripMenuItem.Enabled = false;
					}
					return;
				}
			}
		}

		/// <summary>
		/// We want to hide all byte array columns
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Binary values are replaced with null so such cells render nothing instead of an
			// image or a type name.
			if (this.Columns[e.ColumnIndex].ValueType == typeof(byte[]))
			{
				e.Value = null;
			}
		}

		/// <summary>
		/// Method for handling DataGridViewCell data errors
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">DataGridViewDataErrorEventArgs</param>
		protected virtual void OnDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Errors go to the launcher's exception dialog when one is present. Otherwise they are
			// shown in a message box, as the base DataGridView does when no handler is subscribed
			// (base.OnDataError would raise DataError again, back into this handler).
			if (Application.Launcher != null)
			{
				Application.Launcher.Exceptions.Show(Primer.Common.Globalization.Language.Phrases.Exceptions.ERROR_STANDARD_MESSAGE.Text(), e.Exception);
			}
			else
			{
				MessageBox.Show(e.Exception.ToString());
			}
		}

		/// <summary>
		/// Binary columns are hidden after each binding, and the filler column is rebuilt so it
		/// stays last.
		/// </summary>
		protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
		{
			foreach (DataGridViewColumn column in this.Columns)
			{
				if (column.ValueType == typeof(byte[]))
				{
					column.Visible = false;
				}
			}

			if (this.anchorLastColumn) this.anchorColumn();

			base.OnDataBindingComplete(e);
			// A PropertyDescriptorChanged completion means the set of bound properties changed, so
			// the filter, sort and first-cell state are reset.
			if (e.ListChangedType == System.ComponentModel.ListChangedType.PropertyDescriptorChanged) this.HandleNewDataSource();
		}

		/// <summary>
		/// OnDataMemberChanged
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDataMemberChanged(EventArgs e)
		{
			base.OnDataMemberChanged(e);
		}

		/// <summary>
		/// OnDataSourceChanged
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDataSourceChanged(EventArgs e)
		{
			// Only BindingSource itself is accepted, not a subclass. Setting DataSource to null
			// re-enters this override with null, and then the exception reports the rejected type.
			if (this.DataSource != null && this.DataSource.GetType() != typeof(BindingSource))
			{
				string OldDataSourceType = this.DataSource.GetType().ToString();
				this.DataSource = null;

				throw new Exception(String.Format("The DataGridView's DataSource must be bound against a BindingSource type object. The current DataSource was set to " +
				 "{0} and is now reset to null", OldDataSourceType));
			}

			try
			{
				// Exceptions from the base handler are swallowed, so HandleNewDataSource still
				// runs.
				base.OnDataSourceChanged(e);
			}
			catch { }

			this.HandleNewDataSource();
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			// Right-click on a header opens the column chooser at the mouse position; the base
			// handler still runs, so left-click sorting is not affected.
			if (e.Button == MouseButtons.Right)
			{
				Log.Debug("OnColumnHeaderMouseClick");
				this.SetupHeaderContextMenu();
				this.headerContextMenuStrip.Show(Control.MousePosition);
			}
			base.OnColumnHeaderMouseClick(e);
		}

		private void HeaderMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// An item named "Views" is not a column toggle and is ignored.
			ToolStripMenuItem item = e.ClickedItem as ToolStripMenuItem;
			if (item != null && item.Name.Equals("Views") == false)
			{
				// Counts visible columns so the last visible one cannot be hidden. Example: with
				// one visible column, cnt is 1 and the hide is skipped.
				int cnt = 0;
				foreach (DataGridViewColumn col in this.Columns)
				{
					if (col.Visible) cnt++;
				}

				// Items are first matched by column Name. When no column has the item's text as
				// Name, matching falls back to the DataPropertyName stored in the item's Tag.
				if (this.Columns[item.Text] == null)
				{
					foreach (DataGridViewColumn col in this.Columns)
					{
						if (col.DataPropertyName == Convert.ToString(e.ClickedItem.Tag))
						{
							if (col.Visible)
							{
								// The first visible match is hidden and the search stops; hidden
								// matches are shown and the loop goes on, so every hidden column
								// bound to that property is shown.
								if (cnt > 1) col.Visible = false;
								break;
							}
							else
							{
								col.Visible = true;
							}
						}
					}
				}
				else
				{
					if (this.Columns[item.Text].Visible)
					{
						if (cnt > 1) this.Columns[item.Text].Visible = false;
					}
					else
					{
						this.Columns[item.Text].Visible = true;
					}
				}
				this.RaiseFilterChangedEvent(FilterChangeEnum.ColumnChanged);
			}
		}

		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			// Ctrl (alone) plus click on a cell adds that cell's value as a filter; Ctrl plus
			// click on a header clears all filters and sorting. In both cases the base click
			// handling is skipped.
			if (Control.ModifierKeys == Keys.Control)
			{
				if (e.RowIndex > -1 && e.ColumnIndex > -1)
				{
					this.AddToFilter(e.RowIndex, e.ColumnIndex);
				}
				else
				{
					this.RemoveFilterAndSort();
				}
				return;
			}
			base.OnCellClick(e);
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// Before every press, the filter and freeze items are re-enabled according to their
			// Show flags, undoing any disabling done for a previous press outside the rows.
			if (this.ContextMenuStrip != null)
			{
				if (this.mnuFilterRemove != null) this.mnuFilterRemove.Enabled = this.ShowFilterMenu;
				if (this.mnuFilterAdd != null) this.mnuFilterAdd.Enabled = this.ShowFilterMenu;
				if (this.mnuSortAscending != null) this.mnuSortAscending.Enabled = this.ShowFilterMenu;
				if (this.mnuSortDescending != null) this.mnuSortDescending.Enabled = this.ShowFilterMenu;
				if (this.freezeColumnToolStripMenuItem != null) this.freezeToolStripMenuItem.Enabled = this.ShowFreezeMenu;
			}

			// Get current mouse position
			this.x = e.X;
			this.y = e.Y;
			if (e.Button == MouseButtons.Right)
			{
				if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
				{
					if (this.filterToolStripMenuItem != null)
					{
						this.filterToolStripMenuItem.Enabled = this.showFilterMenu;
						// Filtering uses one value, so the filter submenu is disabled when more
						// than one row or cell is selected.
						if (this.SelectionMode == DataGridViewSelectionMode.FullRowSelect && this.SelectedRows.Count > 1
							|| this.SelectionMode == DataGridViewSelectionMode.CellSelect && this.SelectedCells.Count > 1)
						{
							this.filterToolStripMenuItem.Enabled = false;
						}
					}

					// A right press on an unselected cell makes it the current cell, so menu
					// commands that read CurrentCell act on the cell under the mouse.
					if (!this.SelectedCells.Contains(this.Rows[e.RowIndex].Cells[e.ColumnIndex]))
					{
						this.ClearSelection();
						this.CurrentCell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];
					}
				}
			}
			base.OnCellMouseDown(e);
		}

		private void OnDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
		}

		protected override void OnCellContentClick(DataGridViewCellEventArgs e)
		{
			base.OnCellContentClick(e);
		}

		protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
		{
			base.OnCellMouseEnter(e);
		}

		#region Public Filter Methods

		/// <summary>
		/// Replaces the BindingSource filter with one exclusion term for the current cell's value.
		/// It is not stored in any column Tag, so the next Filter = Filter reassignment rebuilds
		/// the filter without it.
		/// </summary>
		private void OnExcludeByFilter_Click(object sender, EventArgs e)
		{
			this.ClearSelection();
			this.Filter = string.Format("[{0}] <> '{1}'", this.Columns[CurrentCell.ColumnIndex].DataPropertyName, Convert.ToString(Rows[CurrentCell.RowIndex].Cells[CurrentCell.ColumnIndex].Value).Replace("'", "''"));
		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			// The filler column changes width whenever the grid resizes, so its changes do not
			// raise ColumnChanged.
			if (Convert.ToString(e.Column.Tag) != ANCHORCOLUMNTAG)
			{
				RaiseFilterChangedEvent(FilterChangeEnum.ColumnChanged);
			}
		}

		/// <summary>
		/// Stores an equality term in the column's Tag, replacing any earlier term for that column,
		/// then reapplies the combined filter and bolds the header. Example: value O'Neil in column
		/// "Name" gives [Name]='O''Neil'.
		/// </summary>
		private void AddToFilter(int rowIndex, int columnIndex)
		{
			object val = this.Rows[rowIndex].Cells[columnIndex].Value;

				if (rowIndex > -1 && columnIndex > -1)
				{
					// Single quotes are doubled, as the DataColumn expression syntax requires
					// inside string literals.
					this.Columns[columnIndex].Tag = string.Format("[{0}]='{1}'", this.Columns[columnIndex].DataPropertyName, Convert.ToString(val).Replace("'", "''"));

					// force update of Filter property!
					this.Filter = this.Filter;

					if (this.Font != null)
					{
						this.Columns[columnIndex].HeaderCell.Style.Font = new Font(this.Font, FontStyle.Bold);
					}

					// A second FilterChanged follows the one raised by the Filter setter, this one
					// carrying the row, column and value that was filtered on.
					RaiseFilterChangedEvent(FilterChangeEnum.FilterSet, rowIndex, columnIndex, val);
				}
		}

		/// <summary>
		/// Extra filter that always applies in front of the column terms; setting it reapplies the
		/// filter at once when a BindingSource is bound.
		/// </summary>
		public virtual string StaticFilter
		{
			get { return staticFilter; }
			set
			{
				var prevFilter = this.staticFilter;

				if (value == null)
					this.staticFilter = String.Empty;
				else
					this.staticFilter = value;

				// Reapplies unless both the old and new values are empty. Example: "" to "" does
				// nothing, while "Active=1" to "" reapplies with only the column terms.
				if (this.staticFilter != String.Empty || (prevFilter != null && prevFilter != String.Empty))
				{
					this.Filter = this.Filter;
					// When the static filter goes from empty to non-empty, listeners get this
					// event in addition to the one the Filter setter raises.
					if (prevFilter == String.Empty)
						this.RaiseFilterChangedEvent(FilterChangeEnum.FilterChanged, -1, -1, null);
				}
			}
		}

		/// <summary>
		/// Replaces any earlier sort with a single column. Example: DataPropertyName "Date" and
		/// Descending give "[Date] DESC".
		/// </summary>
		private void AddToSort(int columnIndex, OrderByEnum orderBy)
		{
			string direction = (orderBy == OrderByEnum.Ascending ? "ASC" : "DESC");

			((BindingSource)this.DataSource).Sort = "[" + this.Columns[columnIndex].DataPropertyName + "] " + direction;

			this.ClearSelection();
		}

		private void AddDescendingSort(object sender, EventArgs e)
		{
			this.AddToSort(CurrentCell.ColumnIndex, OrderByEnum.Descending);
		}

		private void AddAscendingSort(object sender, EventArgs e)
		{
			this.AddToSort(CurrentCell.ColumnIndex, OrderByEnum.Ascending);
		}

		/// <summary>
		/// Event handler, when Filter Menu RemoveFilterAndSort is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveFilterAndSort(object sender, EventArgs e)
		{
			this.RemoveFilterAndSort();
		}

		/// <summary>
		/// remove filter and sort applied to the gridview
		/// </summary>
		private void RemoveFilterAndSort()
		{
			// With no source or no columns there is nothing to reset, so no event is raised
			// either.
			if (this.DataSource == null) return;
			if (this.Columns.Count == 0) return;

			this.ClearSelection();

			foreach (DataGridViewColumn col in this.Columns)
			{
				// Binary columns and the filler column keep their Tags; only filter terms are
				// cleared.
				if (col.ValueType == typeof(byte[])) continue;

				// Skip Anchor Column
				if (Convert.ToString(col.Tag) == ANCHORCOLUMNTAG) continue;

				col.Tag = null;
				if (col.HeaderCell.Style.Font != null)
				{
					var f = col.HeaderCell.Style.Font;
					// Reverts the bold header that AddToFilter set on filtered columns.
					col.HeaderCell.Style.Font = new Font(f, FontStyle.Regular);
				}
			}

			// The column terms are cleared above, so the filter left is the static filter alone.
			this.Filter = this.Filter;
			((BindingSource)this.DataSource).Sort = null;

			// Listeners see FilterChanged from the Filter setter first, then this FilterCleared.
			RaiseFilterChangedEvent(FilterChangeEnum.FilterCleared);
		}

		private void AddFiltering(object sender, EventArgs e)
		{
			this.AddToFilter(CurrentCell.RowIndex, CurrentCell.ColumnIndex);
		}

		protected virtual void RaiseFilterChangedEvent(FilterChangeEnum filterchanged)
		{
			if (FilterChanged != null)
			{
				EventsHelper.RaiseEvent(FilterChanged, new object[] { this, new FilterDataGridEventArgs( filterchanged ) });
			}
		}

		protected virtual void RaiseFilterChangedEvent(FilterChangeEnum filterChange, int rowIndex, int columnIndex, object value)
		{
			if (FilterChanged != null)
			{
				EventsHelper.RaiseEvent(FilterChanged, new object[] { this, new FilterDataGridEventArgs( filterChange, rowIndex, columnIndex, value ) });
			}
		}

		/// <summary>
		/// Reading builds the effective filter and writing applies a string to the BindingSource,
		/// so Filter = Filter rebuilds it from the current column Tags and StaticFilter.
		/// </summary>
		public virtual string Filter
		{
			get
			{
				string filter = string.Empty;

				foreach (DataGridViewColumn col in this.Columns)
				{
					// Only visible columns contribute, so hiding a filtered column drops its term
					// at the next reapply, even though its Tag keeps the term.
					if (col.Visible && Convert.ToString(col.Tag) != ANCHORCOLUMNTAG && Strings.Length(col.Tag) > 0)
					{
						if (filter.Length > 0)
						{
							filter += " AND ";
						}

						filter = filter + col.Tag;
					}
				}

				// Example: static "Active=1" and a term "[Name]='Bob'" give "Active=1 AND
				// [Name]='Bob'"; when either part is empty, the other is used alone.
				if (filter != string.Empty && this.staticFilter != string.Empty)
				{
					filter = this.staticFilter + " AND " + filter;
				}
				else
				{
					filter = this.staticFilter + filter;
				}
				
				global::System.Diagnostics.Trace.WriteLine("Filter: " + filter);
				return filter;
			}

			set
			{
				// Null is ignored and no event is raised; without a data source the value is
				// dropped.
				if (value == null) return;
				if (this.DataSource == null) return;

				try
				{
					this.ClearSelection();
					((BindingSource)this.DataSource).Filter = value;
					RaiseFilterChangedEvent(FilterChangeEnum.FilterChanged);
				}
				catch (Exception ex)
				{
					Log.Error(String.Format("Apply filter failed. Filter={0}", value), ex);
				}
			}
		}
		#endregion

		#region AnchorLastColumn
		/// <summary>
		/// Get/Set the AutoSizeMode for the last column
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Get/Set the AutoSizeMode for the last column")]
		[Browsable(true)]
		[DefaultValue(false)]
		public virtual bool AnchorLastColumn
		{
			get
			{
				return this.anchorLastColumn;
			}
			set
			{
				this.anchorLastColumn = value;				
			}
		}
		#endregion

		/// <summary>
		/// Frozen rows are shaded PeachPuff; the rest alternate White and WhiteSmoke by index,
		/// matching the alternating colour set in the constructor.
		/// </summary>
		private void colorizeRowsAndColumns()
		{
			foreach (DataGridViewRow row in this.Rows)
			{
				if (row.Frozen == true)
				{
					row.DefaultCellStyle.BackColor = Color.PeachPuff;
				}
				else if (row.Index % 2 == 0)
				{
					row.DefaultCellStyle.BackColor = Color.White;
				}
				else
				{
					row.DefaultCellStyle.BackColor = Color.WhiteSmoke;
				}
			}
		}

		/// <summary>
		/// Copies each row's value from the given column into its row header. The source column is
		/// hidden only when columnId is above 0, so column 0 always stays visible.
		/// </summary>
		protected virtual void BindRowHeaderToColumn(int columnId, bool hideSource)
		{
			foreach (DataGridViewRow oRow in this.Rows)
			{
				oRow.HeaderCell.Value = oRow.Cells[columnId].Value;
			}

			if (columnId > 0)
			{
				Columns[columnId].Visible = !hideSource; 
			}
		}

		#region AnchorColumn
		/// <summary>
		/// Replaces the filler column with a fresh read-only Fill column at the end, so it takes
		/// the width left over by the other columns. Nothing happens when users may add rows.
		/// </summary>
		public void anchorColumn()
		{
			lock (lockObject)
			{
				if (!this.AllowUserToAddRows)
				{
					if (this.anchorDataGridViewColumn != null)
					{
						// The old column is removed before it is disposed, then recreated, so
						// repeated bindings never leave more than one filler column.
						if (this.Columns.Contains(this.anchorDataGridViewColumn))
					{
							this.Columns.Remove(this.anchorDataGridViewColumn);
					}
						this.anchorDataGridViewColumn.Dispose();
						this.anchorDataGridViewColumn = null;
					}

					if (this.anchorDataGridViewColumn == null)
					{
						this.anchorDataGridViewColumn = new DataGridViewTextBoxColumn();
						this.anchorDataGridViewColumn.ReadOnly = true;
						this.anchorDataGridViewColumn.Tag = ANCHORCOLUMNTAG;
						this.anchorDataGridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; //default behavior on all colums is fill
						this.Columns.Add(this.anchorDataGridViewColumn);
					}
				}
			}
		}
		#endregion

		#region HandleNewDataSource
		/// <summary>
		/// Called after a new source or schema change. Without the filter menu, filters and sort
		/// are reset; the first visible cell of row 0 is then selected and released, and
		/// BindingSourceChanged is raised.
		/// </summary>
		private void HandleNewDataSource()
		{
			if (!this.ShowFilterMenu)
			{
				this.RemoveFilterAndSort();
			}
			if (this.BindingSource != null)
			{
				this.rowCount = this.BindingSource.Count;
			}

			if (this.Rows.Count > 0 && this.Rows[0].Cells.Count > 0)
			{
				for (int i = 0; i < this.Rows[0].Cells.Count; i++)
				{
					if (this.Rows[0].Cells[i].Visible)
					{
						this.Rows[0].Cells[i].Selected = true;
						// SetSelectedCellCore changes the selection state of cell (i, 0) directly;
						// the Selected assignments around it leave that cell unselected
						// afterwards.
						this.SetSelectedCellCore(i, 0, false);
						this.Rows[0].Cells[i].Selected = false;
						break;
					}
				}
			}

			RaiseFilterChangedEvent(FilterChangeEnum.BindingSourceChanged);
		}
		#endregion

		#region GetSelectedDataRow
		/// <summary>
		/// Get selected Datarow
		/// </summary>
		/// <returns></returns>
		public System.Data.DataRow GetSelectedDataRow()
		{
			// Works only when the BindingSource lists DataRowView items, as with a DataTable or
			// DataView source; otherwise the as-cast yields null.
			return (this.BindingSource.Current as System.Data.DataRowView).Row;
		}
		
		/// <summary>
		/// Get selected DataRows
		/// </summary>
		/// <returns></returns>
		public List<System.Data.DataRow> GetSelectedDataRows()
		{
			List<System.Data.DataRow> selRows = new List<System.Data.DataRow>();
			// Grid row i is mapped to DataView row i, so this relies on the grid showing the
			// view's rows in the same order.
			System.Data.DataView view = this.BindingSource.List as System.Data.DataView;

			for (int i = 0; i < this.Rows.Count; i++)
			{
				if (this.Rows[i].Selected)
				{
					selRows.Add(view[i].Row);
				}

			}
			return selRows;
		}
		#endregion

		public List<DataGridViewColumn> GetVisibleColumns()
		{
			List<DataGridViewColumn> visibleColumns = new List<DataGridViewColumn>();
			foreach (DataGridViewColumn column in this.Columns)
			{
				if (column.Visible)
				{
					// With AnchorLastColumn on, columns without a Name are left out; the filler
					// column from anchorColumn is never given one, so it is not printed.
					if (column.Name != "" || this.AnchorLastColumn == false)
					{
						visibleColumns.Add(column);
					}
				}
			}
			return visibleColumns;
		}

		public int GetVisibleColumnsWidth()
		{
			int columnsWidth = 0;
			foreach (DataGridViewColumn column in this.GetVisibleColumns()) columnsWidth += column.Width;
			return columnsWidth;
		}

		public virtual BindingSource BindingSource
		{
			// The cast holds because OnDataSourceChanged keeps DataSource either null or a
			// BindingSource.
			get { return (BindingSource)this.DataSource; }
			set { this.DataSource = value; }
		}

		/// <summary>
		/// Info for this DataGridView.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(true)]
		public virtual string Info
		{
			// Writes the grid's row count to the trace when bound and always returns an empty
			// string.
			get
			{
				if (this.BindingSource != null)
				{
					global::System.Diagnostics.Trace.WriteLine("Rowcount: " + this.RowCount.ToString());
				}
				return string.Empty;
			}
		}

		#region AllowUserDeleteRows

		/// <summary>
		/// Get/Set if the user can delete rows. If this value is set to true a remove dialog will be displayed when the user wants to remove a row.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Get/Set if the user can delete rows. If this value is set to true a remove dialog will be displayed when the user wants to remove a row.")]
		[Browsable(true)]
		[DefaultValue(true)]
		public virtual bool DeleteDialog
		{
			get { return this.deleteDialog; }
			set { this.deleteDialog = value; }
		}

		#endregion AllowUserDeleteRows
		#endregion

		#region Methods to Generate Columns
		/// <summary>
		///  Method for Generating a normal text column
		/// </summary>
		/// <param name="headerText"></param>
		/// <param name="mappingName"></param>
		/// <param name="readOnly"></param>
		/// <param name="visible"></param>
		public virtual void AddColumn(string headerText, string mappingName, bool readOnly, bool visible)
		{
			// Turning off AutoGenerateColumns keeps binding from adding columns beside the ones
			// added explicitly.
			this.AutoGenerateColumns = false;
			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
			column.HeaderText = headerText;
			column.ReadOnly = readOnly;
			column.Visible = visible;
			column.DataPropertyName = mappingName;
			// The Name equals the mapping name, so the column can be looked up as
			// Columns[mappingName].
			column.Name = mappingName;
			this.Columns.Add(column);

		}

		public virtual void AddCalendarColumn(string headerText, string mappingName, bool readOnly)
		{
			this.AutoGenerateColumns = false;
			var column = new CalendarColumn(headerText, mappingName, readOnly);
			this.Columns.Add(column);
		}

		/// <summary>
		/// Method for generating a link column
		/// </summary>
		/// <param name="headerText"></param>
		/// <param name="mappingName"></param>
		/// <param name="readOnly"></param>
		public virtual void AddLinkColumn(string headerText, string mappingName, bool readOnly)
		{
			// A link column bound to the property, followed by a hidden read-only text column
			// bound to the same property.
			DataGridViewLinkColumn linkDataGridViewColumn = new LinkDataGridViewColumn(this);
			linkDataGridViewColumn.HeaderText = headerText;
			linkDataGridViewColumn.DataPropertyName = mappingName;
			linkDataGridViewColumn.Name = mappingName;

			#region Link Styles
			linkDataGridViewColumn.UseColumnTextForLinkValue = true; 
			linkDataGridViewColumn.LinkBehavior = LinkBehavior.AlwaysUnderline;
			#endregion
			this.Columns.Add(linkDataGridViewColumn);

			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
			column.HeaderText = "HIDDEN";
			column.ReadOnly = true;
			column.DataPropertyName = mappingName;
			column.Visible = false;
			this.Columns.Add(column);
		}

		/// <summary>
		/// Method for generating a checkBox column
		/// </summary>
		/// <param name="headerText"></param>
		/// <param name="mappingName"></param>
		/// <param name="readOnly"></param>
		public virtual void AddCheckBoxColumn(string headerText, string mappingName, bool readOnly)
		{
			// The false argument makes the column two-state, so FormattedValue is a bool, which
			// the print code casts it to.
			DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn(false);
			column.HeaderText = headerText;
			column.ReadOnly = readOnly;
			column.DataPropertyName = mappingName;
			column.Visible = true;
			this.Columns.Add(column);
		}
		#endregion

		/// <summary>
		/// Print layout of one visible column in page coordinates: left edge, top, scaled width,
		/// header height, column type and inherited style.
		/// </summary>
		private class ColumnInfo
		{
			private int height;
			private int width;
			private int x;
			private int y;
			private Type type;
			private string name;
			private DataGridViewCellStyle cellStyle;

			#region Properties
			public int Height
			{
				get { return this.height; }
				set { this.height = value; }
			}

			public int Width
			{
				get { return this.width; }
				set { this.width = value; }
			}

			public int X
			{
				get { return this.x; }
				set { this.x = value; }
			}

			public int Y
			{
				get { return this.y; }
				set { this.y = value; }
			}

			public Type Type
			{
				get { return this.type; }
				set { this.type = value; }
			}

			public string Name
			{
				get { return this.name; }
				set { this.name = value; }
			}

			public DataGridViewCellStyle CellStyle
			{
				get { return this.cellStyle; }
				set { this.cellStyle = value; }
			}
			#endregion
		}
	} // EOC
} // EON
