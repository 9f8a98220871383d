#region Imports
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using FWCom = Primer;
using FWComGlobalization = Primer.Common.Globalization;
using FWComLanguage = Primer.Common.Globalization.Language;
#endregion Imports
namespace Primer.Windows.Controls.DataGrid
{
    /// <summary>
    /// A datagrid to be used throughout the application to encapsulate special delegates 
    /// and simplify certain tasks.  This datagrid is intended to simplify grid creation
    /// and auto-size the columns accordingly.  "AnchorLastColumn="True"" will automatically
    /// create a blank column with an anchor so that all of the other columns and
    /// the vertical scroll bar shift when the form is resized.
    /// </summary>
    public class DataGrid : System.Windows.Forms.DataGrid
    {
        #region Public Events
        /// <summary>
        /// Enter key is hit while on a run-time edit full row.
        /// </summary>
        public delegate void FullRowSelectedEnterEventHandler(int RowNumber);
        public event FullRowSelectedEnterEventHandler FullRowSelectedEnter;

        /// <summary>
        /// Left mouse button is pressed down.
        /// </summary>
        public event LeftMouseDownEventHandler LeftMouseDown;

        /// <summary>
        /// Right mouse button is pressed down.
        /// </summary>
        public delegate void RightMouseDownEventHandler();
        public event RightMouseDownEventHandler RightMouseDown;
        
        /// <summary>
        /// External delete to implement logic to handle grids with dependencies.  If ExternalDelete is set to
        /// true and the event is implemented, the external delete will be fired off by itself and never call the default
        /// delete to ensure that the dependencies can't be violated in any way.
        /// </summary>
        public event DoExternalDeleteEventHandler DoExternalDelete;

        /// <summary>
        /// Change the selected row.
        /// </summary>
        public event RowChangingEventHandler RowChanging;

        /// <summary>
        /// Change the current row.
        /// </summary>
        public event RowChangedEventHandler RowChanged;
    
        /// <summary>
        /// ProcessCmdKey Delegate
        /// </summary>
        public event doProcessCmdKeyEventHandler doProcessCmdKey;
        #endregion Public Events

        #region Constants
        /// <summary>
        /// Name of the default empty column.
        /// </summary>
        private const string EMPTY_COL = "IAMANEMPTYCOLUMN";
        /// <summary>
        /// Key-down window message.
        /// </summary>
        protected const int WM_KEYDOWN = 0x100;
        #endregion Constants

        #region Membership
        /// <summary>
        /// This is the anchor row for Shift-click range selection. Only non-Shift clicks move it.
        /// </summary>
        protected int LastNonShiftClickedrow = 0;
        /// <summary>
        /// Last column that is setup to anchor.
        /// </summary>
        protected bool m_blnAnchorLastColumn = false;
        /// <summary>
        /// Causes the ENTER key to cascade through the grid like the TAB key.
        /// </summary>
        protected bool m_blnEnterDoTab = false;
        /// <summary>
        /// Causes the data entry personel to be able to click and hold to drag and drop the selected records.  This is used primarily with the DragEnter event.
        /// </summary>
        protected bool m_blnDragEnabled = false;
        /// <summary>
        /// Causes the data entry personel to be able to click and hold to drag and drop the selected records.  This is used primarily with the DragEnter event.
        /// </summary>
        protected bool m_blnAllowDrag = false;
        /// <summary>
        /// Activates the double click functionality of going into the cell with the first click (instead of having to first click over the row).
        /// </summary>
        protected bool m_blnTwoClickMode = false;
        /// <summary>
        /// Provides the default delete functionality built-in as well as the ability to handle deletes on your own.  Delete must be set to true for this one to have any effect.
        /// </summary>
        protected bool m_blnExternalDelete = false;
        /// <summary>
        /// This is the row for which RowChanged was last raised.
        /// </summary>
        protected int m_CurrentRowNum = 0;
        /// <summary>
        /// Activates the F5 key to display child records on parent table grids.
        /// </summary>
        protected bool m_blnDisplayChildRecordsOnF5 = false;
        /// <summary>
        /// The record count is the count of all parent records plus the count of all child records.
        /// </summary>
        protected bool m_blnCountInCaption = false;
        /// <summary>
        /// CellTips tool tip will display the full contents of the cell if it's value is too wide to fit in the designated width of the column.
        /// </summary>
        protected ToolTip MyToolTip = null;
        /// <summary>
        /// This holds a boxed int. CreateCellTip unboxes it with (int).
        /// </summary>
        protected object m_hitRow;
        protected int m_hitCol;
        protected bool m_CellTipEnabled = false;
        /// <summary>
        /// This is set after Enter has been sent on as a key, and cleared by the next other key.
        /// </summary>
        protected bool m_blnDoneBefore = false;
        #endregion Membership

        #region Properties

        protected bool m_blnAllowMultipleSelectRow = true;
        protected bool m_blnAllowDelete = true;
        protected string m_Caption = string.Empty;
        /// <summary>
        /// This is false while AutoSizeGridColumns runs, which mutes filler reflows.
        /// </summary>
        protected bool m_ColumnWidthEventEnabled = true;
        public DataGrid()
            : base()
        {
            // Subscribing here means every table style added later gets width hooks and a filler
            // column.
            this.TableStyles.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(this.TableStyleChanged);
        }
        
        /// <summary>
        /// The record count is the count of all parent records plus the count of all child records.
        /// </summary>
        /// <returns>True if the CountInCaption is on.</returns>
        public virtual bool CountInCaption
        {
            get { return m_blnCountInCaption; }
            set { m_blnCountInCaption = value; }
        }
        
        /// <returns>A value specifying the caption of the grid.</returns>
        public virtual string Caption
        {
            get { return m_Caption; }
            set
            {
                m_Caption = value;
                // CaptionText is written only while empty. After that, only OnPaint updates it,
                // and only when CountInCaption is on.
                if (CaptionText.Length == 0)
                {
                    this.CaptionText = m_Caption;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Get only the current selected rows in the grid.
        /// </summary>
        public virtual DataSet GetSelectedRows()
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int RowCount;
            DataSet ds = new DataSet();
            if (MyGrid.DataSource != null)
            {
                RowCount = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
            }
            else
            {
                return null;
            }

            if (MyGrid.DataSource is System.Data.DataTable)
            {
                ds.Tables.Add(((System.Data.DataTable)( MyGrid.DataSource)).Clone());
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                ds.Tables.Add(((System.Data.DataView)( MyGrid.DataSource)).Table.Clone());
                // For a DataView source, the row count is the view's count.
                RowCount = GetNumberOfRows(ds.Tables[0].TableName);
            }
            else if (MyGrid.DataSource is System.Data.DataSet)
            {
                ds.Tables.Add(((System.Data.DataSet)(MyGrid.DataSource)).Tables[MyGrid.DataMember].Clone());
            }
            else
            {
                return null;
            }

            {
                DataRow r;
                for (int i = 0; i < RowCount; i++)
                {
                    if (MyGrid.IsSelected(i))
                    {
                        if (MyGrid.CurrentRowIndex != i)
                        {
                            // Each selected row is read by making it current, so the current row
                            // ends on the last selected row.
                            MyGrid.CurrentRowIndex = i;
                        }
                        // An empty binding yields an empty table with the source's schema.
                        if (MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count > 0)
                        {
                            r = ((System.Data.DataRowView)(MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Current)).Row;
                            ds.Tables[0].ImportRow(r);
                        }
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// SizeChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The filler is reflowed before the base resize handling, and is skipped while
            // auto-sizing mutes width events.
            if (m_ColumnWidthEventEnabled && this.TableStyles.Count > 0)
            {
                this.SetWidthOnAnchoredLastColumn(this.TableStyles[0].MappingName);
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// DataSourceChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataSourceChanged(EventArgs e)
        {
            // The base runs first so the new source is bound before the filler column is added to
            // it.
            base.OnDataSourceChanged(e);
            this.AddAnchorColumn();
        }
        /// <summary>
        /// Take an array of values and find a match in the grid, selecting the row and 
        /// setting the focus on an editable cell, if there is one.
        /// </summary>
        /// <param name="searchValues">Array</param>
        /// <param name="sortString">String</param>
        public virtual void SetFocusOnEditableCellInRow(Array searchValues,
                        string sortString, string tableName)
        {
            if (searchValues == null || searchValues.Length == 0)
            { return; }

            System.Windows.Forms.DataGrid MyGrid = this;
            DataView itemView = null;
            if (MyGrid.DataSource is System.Data.DataSet)
            {
                itemView = new DataView(((System.Data.DataSet)(MyGrid.DataSource)).Tables[tableName],
                    "", sortString, DataViewRowState.CurrentRows);
            }
            else if (MyGrid.DataSource is System.Data.DataTable)
            {
                itemView = new DataView(((System.Data.DataTable)(MyGrid.DataSource)), "", sortString, DataViewRowState.CurrentRows);
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                itemView = new DataView(((System.Data.DataView)(MyGrid.DataSource)).Table, "",
                    sortString, DataViewRowState.CurrentRows);
            }
            else
            { return; }

            int j;

            object[] objArray = new object[searchValues.Length];
            for (int i = 0; i < searchValues.Length; i++)
            {
                objArray[i] = searchValues.GetValue(i);
            }
            // Find uses the sort key of itemView, so searchValues must match sortString's columns
            // in number and order. The index is in itemView's order. It names the same grid row
            // only when the grid shows rows in that order.
            int foundRow = itemView.Find(objArray);

            int NoOfColumns = MyGrid.TableStyles[tableName].GridColumnStyles.Count;
            
            if (foundRow > -1)
            {
                UnSelectAllRows();
                j = -1;
                //Sets focus on first non-read-only textbox in the row.
                do
                {
                    // The scan starts at column 0 and stops on the first column that is not
                    // read-only. At least one editable column must exist, or the loop never ends.
                    j = j + 1;
                    if (j == NoOfColumns)
                    {
                        j = 0;
                    }
                } while (MyGrid.TableStyles[0].GridColumnStyles[j].ReadOnly == true);
                MyGrid.CurrentCell = new DataGridCell(foundRow, j);
            }
        }

        /// <summary>
        /// Set width back to anchored value.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
        {
            DataGrid MyGrid = this;
            System.Drawing.Point pt = new System.Drawing.Point(MousePosition.X, MousePosition.Y);
            DataGrid.HitTestInfo MyHT = MyGrid.HitTest(this.PointToClient(pt));
            // Only double-clicks on a column header or a resize border reflow the filler.
            if (MyHT.Type == DataGrid.HitTestType.ColumnResize || MyHT.Type == DataGrid.HitTestType.ColumnHeader)
            {
                //Reset the width of the anchored column after AutoSizing.
                if (m_ColumnWidthEventEnabled && this.TableStyles.Count > 0)
                {
                    this.SetWidthOnAnchoredLastColumn(this.TableStyles[0].MappingName);
                }
            }
            base.OnDoubleClick(e);
        }
        /// <summary>
        /// Total up both parent and active child records in CaptionText.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            string cap = string.Empty;
            if (m_blnCountInCaption)
            {
                string DataCount = GetDataSourceCount();
                if (DataCount != string.Empty)
                {
                    // For example, with Caption "Orders", 120 rows and 3 selected, the caption
                    // reads "Orders     [3/120]". With none selected it reads "Orders     [120]".
                    cap = m_Caption + "     [" + DataCount + "]";
                }
                else
                {
                    cap = m_Caption;
                }
                //This allows for better performance.
                if (CaptionText != cap)
                {
                    this.CaptionText = cap;
                }
            }
            base.OnPaint(pe);
        }
        /// <summary>
        /// Gets the Row Count.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (this.DataSource == null)
                {
                    return 0;
                }
                // The types are matched exactly, so a class derived from DataView, DataSet or
                // DataTable counts as 0.
                if (this.DataSource.GetType() == typeof(System.Data.DataView))
                {
                    return ((System.Data.DataView)( this.DataSource)).Count;
                }
                else if (this.DataSource.GetType() == typeof(System.Data.DataSet))
                {
                    return ((System.Data.DataSet)( this.DataSource)).Tables[0].Rows.Count;
                }
                else if (this.DataSource.GetType() == typeof(System.Data.DataTable))
                {
                    return ((System.Data.DataTable)( this.DataSource)).Rows.Count;
                }

                return 0;
            }
        }
        /// <summary>
        /// The record count is the count of all parent records plus the count of all child records.
        /// </summary>
        protected virtual string GetDataSourceCount()
        {
            DataGrid MyGrid = this;
            int RowCount;
            int SelectedRowCount;
            string CaptionCount = string.Empty;
            if (MyGrid.DataSource != null)
            {
                RowCount = this.RowCount;
                SelectedRowCount = GetNoOfSelectedRows();
                // No rows gives an empty count, so the caption falls back to Caption alone.
                if (RowCount > 0)
                {
                    CaptionCount = RowCount.ToString();
                    if (SelectedRowCount > 0)
                    {
                        CaptionCount = SelectedRowCount + "/" + CaptionCount;
                    }
                }
            }

            return CaptionCount;
        }
        /// <returns>The number of rows selected. 
        /// 0 if no active DataSource.</returns>
        public virtual int GetNoOfSelectedRows()
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int RowCount = 0;
            int NoOfSelRows = 0;
            if (MyGrid.DataSource != null)
            {
                // The rows scanned are those of the binding's currency manager, so with no data
                // source the count is 0.
                RowCount = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
            }

            for (int i = 0; i < RowCount; i++)
            {
                if (MyGrid.IsSelected(i))
                {
                    NoOfSelRows++;
                }
            }

            return NoOfSelRows;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Activates the F5 key to display child records on parent table grids.
        /// If set to True, a yellow triangle will appear on the selected row of
        /// the parent grid when you click F5.
        /// </summary>
        /// <returns>True if the display for child records on parent grids should be 
        /// activated.</returns>
        public virtual bool DisplayChildRecordsOnF5
        {
            get { return m_blnDisplayChildRecordsOnF5; }
            set { m_blnDisplayChildRecordsOnF5 = value; }
        }

        /// <summary>
        /// Counts all records in the active DataSource.
        /// </summary>
        /// <returns>All records.</returns>
        public virtual int DataSourceRowsCount
        {
            get
            {
                return DataGridMethods.DataSourceRowsCount(this);
            }
        }

        /// <returns>True if Delete should occur (default).</returns>
        public virtual bool AllowDelete
        {
            
            get { return m_blnAllowDelete; }
            set { m_blnAllowDelete = value; }
        }

        /// <returns>True if MultipleRowSelect should occur (default).</returns>
        public virtual bool AllowMultipleRowSelect
        {
            get { return m_blnAllowMultipleSelectRow; }
            set { m_blnAllowMultipleSelectRow = value; }
        }

        /// <summary>
        /// Causes the data entry personel to be able to click and hold to drag and drop the selected records.  This is used primarily with the DragEnter event.
        /// </summary>
        /// <returns>True if Drag and Drop should be activated.</returns>
        public virtual bool AllowDrag
        {
            
            get { return m_blnAllowDrag; }
            set { m_blnAllowDrag = value; }
        }

        /// <summary>
        /// Activates EnterDoTab functionality so that "ENTER" cascade through
        /// the grid like the TAB key would.
        /// 
        /// This will not have an effect if both EnterDoTab and AnchorLastColumn
        /// are set to "True" because there isn't a finite last column on anchored grids.
        /// </summary>
        /// <returns>True if grid should act like the TAB key on "ENTER".</returns>
        public virtual bool EnterDoTab
        {
            get { return m_blnEnterDoTab; }
            set { m_blnEnterDoTab = value; }
        }

        /// <summary>
        /// Activates the double click functionality of going into the cell with the first 
        /// click (instead of having to first click over the row).
        /// </summary>
        /// <returns>True if grid should require two clicks to access cell contents.</returns>
        public virtual bool TwoClickMode
        {
            
            
            get { return m_blnTwoClickMode; }
            set { m_blnTwoClickMode = value; }
        }

        /// <summary>
        /// Provides the default delete functionality built-in as well as the ability 
        /// to handle deletes on your own.  Delete must be set to true for this one 
        /// to have any effect.
        /// </summary>
        /// <returns>True if an external delete was implemented.</returns>
        public virtual bool ExternalDelete
        {
            
            
            get { return m_blnExternalDelete; }
            set { m_blnExternalDelete = value; }
        }

        /// <summary>
        /// The "CellTip" tool will display the full contents of the cell if 
        /// it's value is too wide to fit in the designated width of the column.
        /// </summary>
        /// <returns>True if the cell value is too wide to fit in the designated width of the column.</returns>
        public virtual bool CellTip
        {
            get
            {
                return m_CellTipEnabled;
            }
            set
            {
                if (value == true)
                {
                    // -1 matches no cell, so the first cell under the pointer always sets the tip.
                    m_hitRow = -1;
                    m_hitCol = -1;
                    MyToolTip = new ToolTip();
                    // The tip appears after 1000 ms and hides after 10000 ms. Each enable creates
                    // a new ToolTip.
                    MyToolTip.InitialDelay = 1000;
                    MyToolTip.AutoPopDelay = 10000;
                    m_CellTipEnabled = true;
                }
                else
                {
                    m_CellTipEnabled = false;
                }
            }
        }

        /// <summary>
        /// Anchors the last column to the right of the DataGrid (gets rid of sliver).
        /// A blank column automatically gets added.
        /// 
        /// This will not have an effect if both EnterDoTab and AnchorLastColumn
        /// are set to "True" because there isn't a finite last column
        /// for anchored grids.
        /// </summary>
        /// <returns>True if the last column in the grid is anchored to the right hand side.</returns>
        public virtual bool AnchorLastColumn
        {
                    
            get { return m_blnAnchorLastColumn; }
            set { m_blnAnchorLastColumn = value; }
        }

        #endregion Properties

        #region Methods
        public virtual DataRow GetCurrentRow()
        {
            // This returns null unless there are rows and at least one row is selected. The
            // overload below does not require a selection.
            if (this.GetNumberOfRows(null) > 0 && this.GetNoOfSelectedRows() > 0)
            {
                return ((System.Data.DataRowView)(this.BindingContext[this.DataSource, this.DataMember].Current)).Row;
            }
            else
            {
                return null;
            }
        }

        /// <param name="DataSetTableName"></param>
        public virtual DataRow GetCurrentRow(string DataSetTableName)
        {
            if (this.GetNumberOfRows(DataSetTableName) > 0)
            {
                return ((System.Data.DataRowView)(this.BindingContext[this.DataSource, this.DataMember].Current)).Row;
            }
            else
            {
                return null;
            }
        }
        /// <param name="DataSetTableName"></param>
        public virtual int GetNumberOfRows(string DataSetTableName)
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            if (MyGrid.DataSource is System.Data.DataSet)
            {
                // A null name means the first table of the DataSet.
                if (DataSetTableName == null)
                {
                    return ((System.Data.DataSet)(MyGrid.DataSource)).Tables[0].DefaultView.Count;
                }
                else
                {
                    return ((System.Data.DataSet)(MyGrid.DataSource)).Tables[DataSetTableName].DefaultView.Count;
                }
            }
            else if (MyGrid.DataSource is System.Data.DataTable)
            {
                return ((System.Data.DataTable)(MyGrid.DataSource)).DefaultView.Count;
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                // For a DataView, the table name is ignored and the rows the view shows are
                // counted.
                return ((System.Data.DataView)(MyGrid.DataSource)).Count;
            }
            else
            {
                return 0;
            }
        }
        /// <param name="TableStyle_TableName"></param>
        /// <param name="ShowEmptyColumns"></param>
        public virtual void AutoSizeGridColumns(string TableStyle_TableName, bool ShowEmptyColumns)
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int RowCount = 0;
            int TableStyleCount = 0;
            int col = 0;
            // Width events are muted while each column is resized, so the filler is sized once at
            // the end rather than after every column.
            m_ColumnWidthEventEnabled = false;
            // With no table style of this name, no column is sized, but the filler is still
            // reflowed.
            if (MyGrid.TableStyles.Contains(TableStyle_TableName))
            {
                TableStyleCount = MyGrid.TableStyles[TableStyle_TableName].GridColumnStyles.Count;
            }
            else
            {
                TableStyleCount = 0;
            }

            if (MyGrid.DataSource is System.Data.DataSet)
            {
                RowCount = ((System.Data.DataSet)( MyGrid.DataSource)).Tables[TableStyle_TableName].DefaultView.Count;
            }
            else if (MyGrid.DataSource is System.Data.DataTable)
            {
                RowCount = ((System.Data.DataTable)(MyGrid.DataSource)).DefaultView.Count;
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                RowCount = ((System.Data.DataView)(MyGrid.DataSource)).Count;
            }
            
            while (col < TableStyleCount)
            {
                MyGrid.TableStyles[TableStyle_TableName].GridColumnStyles[col].Width =
                    GetWidthForColumnStyle(col, RowCount, TableStyle_TableName, ShowEmptyColumns);
                col++;
            }
            
            SetWidthOnAnchoredLastColumn(TableStyle_TableName);
            m_ColumnWidthEventEnabled = true;
        }

        /// <summary>
        /// Add anchoring column and width it to the right of the datagrid.
        /// </summary>
        /// <remarks>To determine if a grid has been anchored, check for 
        /// the empty anchored column.</remarks>
        protected virtual void AddAnchorColumn()
        {
            // With AnchorLastColumn off, no filler is ever added.
            if (m_blnAnchorLastColumn)
            {
                System.Windows.Forms.DataGrid MyGrid = this;
                DataTable dt = null;
                if (MyGrid.DataSource is System.Data.DataSet)
                {
                    // For a DataSet source, only the first table gets the filler.
                    dt = ((System.Data.DataSet)( MyGrid.DataSource)).Tables[0];
                }
                else if (MyGrid.DataSource is System.Data.DataTable)
                {
                    dt = (System.Data.DataTable)( MyGrid.DataSource);
                }
                else if (MyGrid.DataSource is System.Data.DataView)
                {
                    dt = ((System.Data.DataView)(MyGrid.DataSource)).Table;
                }

                // The filler is added only when a table style is mapped to the table's name.
                if (dt != null && MyGrid.TableStyles.Contains(dt.TableName))
                {
                    DataGridTableStyle myStyle = MyGrid.TableStyles[dt.TableName];

                    // The filler is added as a real string column in the bound DataTable, so the
                    // data source's schema changes. Both checks make repeated calls add it only
                    // once.
                    if (dt.Columns[EMPTY_COL] == null)
                    {
                        dt.Columns.Add(EMPTY_COL, typeof(string));
                    }
                    if (!myStyle.GridColumnStyles.Contains(EMPTY_COL))
                    {
                        //Adding empty column at end of grid
                        DataGridColumnStyle col = new ColumnStyles.DataGridTextBoxColumn(
                            "", EMPTY_COL, "", true);
                        myStyle.GridColumnStyles.Add(col);
                    }
                }
            }
        }
        public void EndEdit()
        {
            DataGridMethods.EndEdit(this);
        }
        /// <param name="col"></param>
        /// <param name="numRows"></param>
        /// <param name="TableStyle_TableName"></param>
        /// <param name="ShowEmptyColumns"></param>
        public virtual int GetWidthForColumnStyle(int col, int numRows, string TableStyle_TableName, bool ShowEmptyColumns)
        {
            if (this.TableStyles.Count == 0 || this.TableStyles[0].GridColumnStyles.Count == 0)
            {
                return 0;
            }

            int colWidth = 0;
            System.Windows.Forms.DataGrid MyGrid = this;
            SizeF headerSize, valueSize;
            bool hasValue;
            StringFormat strFormat;
            int i = 0;
            // GenericTypographic measures without the extra padding that the default format adds.
            strFormat = new StringFormat(StringFormat.GenericTypographic);
            System.Drawing.Graphics gr = Graphics.FromHwnd(MyGrid.Handle);
            // Text is laid out at most 500 px wide, so longer text wraps and measures no wider
            // than 500.
            headerSize = gr.MeasureString(MyGrid.TableStyles[TableStyle_TableName].GridColumnStyles[col].HeaderText
                                          , MyGrid.HeaderFont, 500, strFormat);

            if (headerSize.Width > colWidth)
            {
                // Header text width is padded by 25 when sorting is on and by 12 otherwise,
                // truncated to int. For example, a 80.6 px header gives 105 or 92.
                if (AllowSorting)
                {
                    colWidth = (int)headerSize.Width + 25;
                }
                else
                {
                    colWidth = (int)headerSize.Width + 12;
                }
            }
            hasValue = false;
            if (MyGrid.VisibleRowCount != 0 && numRows > 0)
            {
                while (i < numRows)
                {
                    // The first null cell ends the measurement and returns 0.
                    if (this[i, col] == null)
                    {
                        gr.Dispose();
                        return 0;
                    }
                    valueSize = gr.MeasureString(this[i, col].ToString(), MyGrid.Font, 500, strFormat);
                    if (MyGrid[i, col].ToString() != string.Empty)
                    {
                        hasValue = true;
                    }
                    // Values are padded by 10. For example, a 143.2 px value gives 153 when that
                    // beats the header width.
                    if (valueSize.Width + 10 > colWidth)
                    {
                        colWidth = (int)valueSize.Width + 10;
                    }
                    i++;
                }
                // When no value is non-empty and empty columns are hidden, the width becomes 1.
                // The check below still keeps any wider current width.
                if (!hasValue && !ShowEmptyColumns)
                {
                    colWidth = 1;
                }
            }
            gr.Dispose();
            // The result is never less than the column's current width, so auto-sizing only widens
            // columns.
            if (colWidth > MyGrid.TableStyles[TableStyle_TableName].GridColumnStyles[col].Width)
            {
                return colWidth;
            }
            else
            {
                return MyGrid.TableStyles[TableStyle_TableName].GridColumnStyles[col].Width;
            }
        }
        /// <param name="TableStyle_TableName"></param>
        public virtual void SetWidthOnAnchoredLastColumn(string TableStyle_TableName)
        {
            if (!m_blnAnchorLastColumn || this.TableStyles.Count == 0) { return; }
            int totWidth = 0;
            int newWidth;
            // Every column but the last is summed. The last column of the first table style is
            // always taken to be the filler, whatever name is passed in.
            for (int i = 0; i <= this.TableStyles[0].GridColumnStyles.Count - 2; i++)
            {
                totWidth += this.TableStyles[0].GridColumnStyles[i].Width;
            }
            // For example, with a client width of 600, a visible scroll bar 17 px wide and columns
            // of 100 and 150, the filler gets 333.
            if (this.VertScrollBar.Visible)
            {
                newWidth = this.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - totWidth;
            }
            else
            {
                newWidth = this.ClientSize.Width - totWidth;
            }
            // When the other columns already fill the client area, the filler keeps its previous
            // width.
            if (newWidth > 0)
            {
                this.TableStyles[0].GridColumnStyles[this.TableStyles[0].GridColumnStyles.Count - 1].Width = newWidth;
            }
        }
        /// <param name="RowNum"></param>
        /// <param name="NoOfVisibleRows"></param>
        public virtual void SelectRow(int RowNum, int NoOfVisibleRows)
        {
            DataGrid MyGrid = this;
            // The other rows are cleared before the new row is selected and made current.
            UnSelectAllRows();
            MyGrid.Select(RowNum);
            MyGrid.CurrentRowIndex = RowNum;
        }
        /// <param name="TableName"></param>
        public virtual void SetFocusOnLastRowEditableCell(string TableName)
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int NoOfRows = 0;
            if (MyGrid.DataSource is System.Data.DataSet)
            {
                NoOfRows = ((System.Data.DataSet)(MyGrid.DataSource)).Tables[TableName].DefaultView.Count;
            }
            else if (MyGrid.DataSource is System.Data.DataTable)
            {
                NoOfRows = ((System.Data.DataTable)(MyGrid.DataSource)).DefaultView.Count;
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                NoOfRows = ((System.Data.DataView)(MyGrid.DataSource)).Count;
            }
            
            int NoOfColumns = MyGrid.TableStyles[TableName].GridColumnStyles.Count;
            UnSelectAllRows();
            //Select last row.
            int j = -1;
            // As above, at least one column must be editable. With zero rows, the target row
            // becomes -1.
            do
            {
                j = j + 1;
                if (j == NoOfColumns)
                {
                    j = 0;
                }
            } while (MyGrid.TableStyles[0].GridColumnStyles[j].ReadOnly == true);

            MyGrid.CurrentCell = new DataGridCell(NoOfRows - 1, j);
        }
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ColumnWidthChanged(object sender, EventArgs e)
        {
            if (m_ColumnWidthEventEnabled && this.TableStyles.Count > 0)
            {
                this.SetWidthOnAnchoredLastColumn(this.TableStyles[0].MappingName);
            }
        }
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void TableStyleChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {


            if (e.Action == System.ComponentModel.CollectionChangeAction.Add)
            {
                // Anchor the last column with an empty column.
                for (int i = 0; i <= this.TableStyles[0].GridColumnStyles.Count - 2; i++)
                {
                    // Handlers go on the columns present now, except the last. The filler is added
                    // after this loop and is never hooked, so setting its width does not call back
                    // into the reflow.
                    this.TableStyles[0].GridColumnStyles[i].WidthChanged += new System.EventHandler(this.ColumnWidthChanged);
                }
                this.AddAnchorColumn();
            }
        }
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void FWDataGrid_Scroll(object sender, System.EventArgs e)
        {
            this.Focus();
        }

        ///<summary>
        /// Get DataSet that is "only" created from the current DataSource.
        /// If there is no current datasource, then an empty dataset is returned.
        /// If the current data source is "DataView", then the "Table.Clone" is said to 
        /// be the source for the dataset creation ("DataSet.Tables.Add"}.
        /// If the current data source is "DataTable", then the "Clone();" is said to
        /// be the source for the dataset creation ("DataSet.Tables.Add").
        /// </summary>
        /// <returns>DataSet "only" created from the Current DataSource.</returns>
        public virtual DataSet GetDataSet()
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int NoOfRows = 0;
            DataSet ds = new DataSet();
            if (MyGrid.DataSource != null)
            {
                NoOfRows = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
            }

            if (MyGrid.DataSource is System.Data.DataTable)
            {
                ds.Tables.Add(((System.Data.DataTable)(MyGrid.DataSource)).Clone());
            }
            else if (MyGrid.DataSource is System.Data.DataView)
            {
                ds.Tables.Add(((System.Data.DataView)(MyGrid.DataSource)).Table.Clone());
            }
            else if (MyGrid.DataSource is System.Data.DataSet)
            {
                ds.Tables.Add(((System.Data.DataSet)(MyGrid.DataSource)).Tables[MyGrid.DataMember].Clone());
            }

            {
                DataRow r;
                // Every bound row is copied by walking CurrentRowIndex, which leaves the last row
                // current.
                for (int i = 0; i <= NoOfRows - 1; i++)
                {
                    if (MyGrid.CurrentRowIndex != i)
                    {
                        MyGrid.CurrentRowIndex = i;
                    }
                    r = ((System.Data.DataRowView)(MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Current)).Row;
                    ds.Tables[0].ImportRow(r);
                }
            }
            return ds;
        }
        /// <param name="MappingName"></param>
        /// <param name="SortString"></param>
        protected virtual string ColumnSorting(string MappingName, string SortString)
        {
            // ColumnSorting toggles the clicked column's direction in place, or appends it in
            // ascending order. For example, "" becomes "[Age]". "[Name], [Age] DESC" becomes
            // "[Name], [Age]". "[Name]" becomes "[Name], [Age]".
            string newSortString = "[" + MappingName + "]";
            Microsoft.VisualBasic.CompareMethod BinaryCompare = Microsoft.VisualBasic.CompareMethod.Binary;
            // InStr returns a 1-based position, or 0 when there is no match. Binary compare makes
            // the match case-sensitive.
            if (Microsoft.VisualBasic.Strings.InStr(SortString, MappingName, BinaryCompare) > 0)
            {
                string[] arraySortString;
                arraySortString = SortString.Split(',');
                SortString = "";
                
                for (int i = 0; i <= arraySortString.Length - 1; i++)
                {
                    arraySortString[i].Trim();
                    if (Microsoft.VisualBasic.Strings.InStr(arraySortString[i], MappingName, BinaryCompare) > 0)
                    {
                        
                        // Direction is read from the last four characters of the entry. A trailing
                        // "DESC" becomes ascending; anything else becomes descending.
                        if (Microsoft.VisualBasic.Strings.Right(arraySortString[i], 4) == "DESC")
                        {
                            arraySortString[i] = "[" + MappingName + "]";
                        }
                        else
                        {
                            arraySortString[i] = "[" + MappingName + "]" + " DESC";
                        }
                    }
                    // The list is rebuilt in its original order, so the clicked column keeps its
                    // sort priority.
                    if (i == 0)
                    {
                        SortString = arraySortString[i];
                    }
                    else
                    {
                        SortString = SortString + ", " + arraySortString[i];
                    }
                }
            }
            else if (SortString != "")
            {
                SortString = SortString + ", " + newSortString;
            }
            else
            {
                SortString = newSortString;
            }
            return SortString;
        }



        #endregion Methods

        #region KeyHandling
        public override bool PreProcessMessage(ref Message msg)
        {
            //Process "Delete" message here.
            Keys keyCode = (Keys)msg.WParam.ToInt32() & Keys.KeyCode;
            // Masking with Keys.KeyCode strips modifier bits, so Shift+Delete and Ctrl+Delete are
            // handled as Delete too.
            if (msg.Msg == WM_KEYDOWN && keyCode == Keys.Delete)
            {
                if (m_blnAllowDelete && this.ReadOnly == false)
                {
                    // The confirmation box is skipped whenever an external handler is both enabled
                    // and subscribed.
                    if (m_blnExternalDelete && this.DoExternalDelete != null)
                    {
                        System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
                        DoExternalDelete(this, e);
                        // The Delete key is consumed whatever the handler sets, so the grid's own
                        // delete never runs besides the external one.
                        return true;
                    }
                    else if (System.Windows.Forms.MessageBox.Show("Delete entry?",
                        FWComLanguage.Phrases.Dialogs.QUERY.Text(),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        // Answering Yes falls through to the base processing, which performs the
                        // delete.
                        return true; //Cancel the Delete when the user clicks "No"
                    }
                }
            }
            else if (msg.Msg == WM_KEYDOWN && keyCode == Keys.F5 && m_blnDisplayChildRecordsOnF5 == false)
            {
                return true; //Cancel the F5 message when the active property is set to false.
            }

            return base.PreProcessMessage(ref msg); //All other intercept messages should be passed on as normal.
        }
        #endregion KeyHandling

        #region Overrides
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the left button clears the drag flag, so a later move without a press
                // does not start a drag.
                this.m_blnDragEnabled = false;
            }
            base.OnMouseUp(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.m_CellTipEnabled)
            {
                this.CreateCellTip(e);
            }

            // While a drag starts, the base MouseMove is skipped.
            if (this.m_blnDragEnabled && this.m_blnAllowDrag)
            {
                DataSet ds = this.GetSelectedRows();
                // DoDragDrop does not return until the drop ends. The DataSet holds copies of the
                // selected rows, not the bound rows themselves.
                this.DoDragDrop(ds, DragDropEffects.Copy | DragDropEffects.Move);
                // Clearing the flag means one mouse press starts at most one drag.
                this.m_blnDragEnabled = false;
            }
            else
            {
                base.OnMouseMove(e);
            }
        }


        /// <summary>
        /// Process Enter on stopped editable full row.  The FullRowSelectedEnter
        /// delegate should be declared in your grid's code and should
        /// have the logic you want it to use when ENTER is pressed
        /// on the selected row.
        /// </summary>
        protected virtual bool EnterOnFullRowSelected()
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            //Do full row enter processing here.
            int RowNumber = MyGrid.CurrentCell.RowNumber;
            if (RowNumber >= 0)
            {
                if (MyGrid.IsSelected(RowNumber))
                {
                    if (FullRowSelectedEnter != null)
                    {
                        FullRowSelectedEnter(RowNumber);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tab handling by skipping read only cells in the grid.
        /// </summary>
        /// <param name="keyData"></param>
        protected virtual bool TabHandlingReadOnlyCells(System.Windows.Forms.Keys keyData)
        {
            {
                System.Windows.Forms.DataGrid MyGrid = this;
                int col = MyGrid.CurrentCell.ColumnNumber;
                int row = MyGrid.CurrentCell.RowNumber;
                DataGridCell MyCell = new DataGridCell(row, col);
                bool blnEditableColumnFound = false;
                int TotNoOfRows = 0;
                int NoOfColumns = 0;
                if (MyGrid.TableStyles.Count > 0)
                {
                    if (MyGrid.DataSource != null)
                    {
                        TotNoOfRows = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
                    }
                    if (TotNoOfRows == 0)
                    {
                        return false;
                    }
                    NoOfColumns = MyGrid.TableStyles[0].GridColumnStyles.Count;
                    // This scan must find at least one editable column before the walks below run.
                    // With every column read-only, those do-while loops would never end, so that
                    // case takes the whole-row branch instead.
                    for (int i = 0; i <= NoOfColumns - 1; i++)
                    {

                        if (MyGrid.TableStyles[0].GridColumnStyles[i].ReadOnly == false)
                        {
                            blnEditableColumnFound = true;
                        }
                    }
                    // With no editable column, Tab moves the selection a whole row at a time and
                    // wraps. For example, with 5 rows, Tab on row 4 goes to row 0 and Shift+Tab on
                    // row 0 goes to row 4.
                    if (blnEditableColumnFound == false)
                    {
                        MyGrid.UnSelect(row);
                        // keyData is compared exactly, so Tab with Control or Alt held counts as a
                        // forward Tab.
                        if (keyData != (Keys.Tab | Keys.Shift))
                        {
                            if (row == TotNoOfRows - 1)
                            {
                                row = 0;
                            }
                            else
                            {
                                row += 1;
                            }
                        }
                        else if (keyData == (Keys.Tab | Keys.Shift))
                        {
                            if (row == 0)
                            {
                                row = TotNoOfRows - 1;
                            }
                            else
                            {
                                row -= 1;
                            }
                        }
                        MyCell = new DataGridCell(row, col);
                        MyGrid.CurrentCell = MyCell;
                        MyGrid.Select(row);
                        return true;
                    }
                    else
                    {
                        // The walk goes forward through the columns and wraps to column 0 of the
                        // next row, and from the last row back to row 0. Read-only columns are
                        // passed over.
                        if (keyData != (Keys.Tab | Keys.Shift))
                        {
                            do
                            {
                                // MyCell trails the walk by one step. When the loop stops on an
                                // editable column, MyCell holds the cell just before it, and the
                                // base Tab handling then moves one cell further onto the editable
                                // one.
                                MyCell = new DataGridCell(row, col);
                                col += 1;
                                if (col == NoOfColumns)
                                {
                                    col = 0;
                                    row += 1;
                                    if (row == TotNoOfRows)
                                    {
                                        row = 0;
                                    }
                                }
                            } while (MyGrid.TableStyles[0].GridColumnStyles[col].ReadOnly == true);
                        }
                        else if (keyData == (Keys.Tab | Keys.Shift))
                        {
                            do
                            {
                                MyCell = new DataGridCell(row, col);
                                col -= 1;
                                if (col == -1)
                                {
                                    col = NoOfColumns - 1;
                                    row -= 1;
                                    if (row == -1)
                                    {
                                        row = TotNoOfRows - 1;
                                    }
                                }
                            } while (MyGrid.TableStyles[0].GridColumnStyles[col].ReadOnly == true);
                        }
                        // The current cell is set to the cell before the target, and false is
                        // returned so the base Tab processing makes the final move. Returning true
                        // here would leave the focus one cell short.
                        MyGrid.CurrentCell = MyCell;
                    }
                }
            }
            return false;
        }
        /// <param name="MyGrid"></param>
        /// <param name="row"></param>
        /// <param name="LastNonShiftClickedrow"></param>
        /// <param name="NoOfRows"></param>
        protected virtual int MouseDownHandling(System.Windows.Forms.DataGrid MyGrid, int row, int LastNonShiftClickedrow, int NoOfRows)
        {
            // A pending cell edit is committed before the selection changes.
            this.EndEdit();
            // With multi-select off, every click, whatever the modifiers, selects the clicked row
            // alone.
            if (AllowMultipleRowSelect == false)
            {
                UnSelectAllRows();
                MyGrid.CurrentRowIndex = row;
                MyGrid.Select(row);
                return row;
            }

            // Shift-click selects the range between the anchor and the clicked row and clears
            // every other row. For example, with the anchor at 2 and 8 rows, Shift-click on 5
            // leaves rows 2 to 5 selected and rows 0, 1, 6 and 7 cleared. Shift-clicking back to 1
            // leaves rows 1 to 2 selected.
            if (Control.ModifierKeys == Keys.Shift)
            {
                MyGrid.Select(row);
                if (row > LastNonShiftClickedrow)
                {
                    for (int i = 0; i <= LastNonShiftClickedrow - 1; i++)
                    {
                        MyGrid.UnSelect(i);
                    }
                    for (int i = LastNonShiftClickedrow; i <= row; i++)
                    {
                        MyGrid.Select(i);
                    }
                    for (int i = row + 1; i <= NoOfRows - 1; i++)
                    {
                        MyGrid.UnSelect(i);
                    }
                }
                else if (row < LastNonShiftClickedrow)
                {
                    for (int i = LastNonShiftClickedrow; i <= NoOfRows - 1; i++)
                    {
                        MyGrid.UnSelect(i);
                    }
                    for (int i = row; i <= LastNonShiftClickedrow; i++)
                    {
                        MyGrid.Select(i);
                    }
                    for (int i = 0; i <= row - 1; i++)
                    {
                        MyGrid.UnSelect(i);
                    }
                }
                else
                {
                    //This is if something is currently selected, then the selection has been
                    //moved and the shift keydown happens.
                    for (int i = 0; i <= NoOfRows - 1; i++)
                    {
                        MyGrid.UnSelect(i);
                    }
                    MyGrid.Select(row);
                }
            }
            else if (Control.ModifierKeys == Keys.Control)
            {
                // ModifierKeys is compared with ==, so only Control on its own toggles a row.
                // Ctrl+Shift falls to the plain-click branch.
                if (!MyGrid.IsSelected(row))
                {
                    MyGrid.Select(row);
                }
                else
                {
                    MyGrid.UnSelect(row);
                }
            }
            else
            {
                // A plain click on a row that is already selected keeps the multi-selection, so a
                // following drag carries all selected rows.
                if (row != -1 && !MyGrid.IsSelected(row))
                {
                    UnSelectAllRows();
                    MyGrid.CurrentRowIndex = row;
                    MyGrid.Select(row);
                }
                // Only non-Shift clicks move the anchor. The parameter shadows the field, so the
                // caller must store the returned value back.
                LastNonShiftClickedrow = row;
            }
            return LastNonShiftClickedrow;
        }
        /// <summary>
        /// Custom Process Cmd Key
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            DataGrid MyGrid = this;
            int col = MyGrid.CurrentCell.ColumnNumber;

            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            // WParam carries the key code without modifiers, so Shift+Tab also enters this branch.
            // The modifiers are only seen in keyData.
            if ((msg.WParam.ToInt32() == (int)Keys.Tab))
            {
                // Subscribers see Tab, Enter, Up and Down first and can set Cancel to swallow the
                // key before any grid handling.
                if (doProcessCmdKey != null)
                {
                    doProcessCmdKey(keyData, col, e);
                }
                if (e.Cancel)
                {
                    return true;
                }
                if (TabHandlingReadOnlyCells(keyData)) { return true; }
            }
            //Enter key should tab cascade thought the grid when EnterDoTab = true
            else if ((msg.WParam.ToInt32() == (int)Keys.Return))
            {
                if (doProcessCmdKey != null)
                {
                    doProcessCmdKey(keyData, col, e);
                }
                if (e.Cancel)
                {
                    return true;
                }
                //Full row editing should have first processing.
                if (this.EnterOnFullRowSelected()) { return true; }
                else
                {
                    // m_blnDoneBefore stops the key sent below from being translated again.
                    // SendKeys posts the key back through ProcessCmdKey. While the flag is set, a
                    // further Enter falls through to the base handling.
                    if (!m_blnDoneBefore)
                    {

                //Allow "ENTER" = "TAB" back into data grid
                        if (m_blnEnterDoTab)
                        {
                            // The sent TAB comes back in as a Tab key and gets the read-only
                            // skipping in TabHandlingReadOnlyCells.
                            SendKeys.Send("{TAB}");
                            m_blnDoneBefore = true;
                            return true;
                        }
                        else
                        {
                            // Ctrl+Enter still arrives with WParam equal to Return. The flag is
                            // already set by then, so it goes to the base handling rather than
                            // being sent again.
                            SendKeys.Send("^{ENTER}");
                            m_blnDoneBefore = true;
                            return true;
                        }
                    }
                }
            }
            else if ((msg.WParam.ToInt32() == (int)Keys.Up || msg.WParam.ToInt32() == (int)Keys.Down))
            {
                if (doProcessCmdKey != null)
                {
                    doProcessCmdKey(keyData, col, e);
                }
                if (e.Cancel)
                {
                    return true;
                }

                // The same CancelEventArgs is passed on. It is already known not to be cancelled
                // at this point, so only RowChanging can cancel the move.
                if (RowChanging != null)
                {
                    RowChanging(this, e);
                }
                if (e.Cancel) { return true; }

                //If CTRL + arrow key is pressed, don't do regular DataGrid
                //shift-click functionality.
                if (Control.ModifierKeys == Keys.Control || (Control.ModifierKeys == Keys.Shift && !m_blnAllowMultipleSelectRow))
                {
                    // Ctrl+Up/Down is always swallowed. Shift+Up/Down is swallowed only when
                    // multi-row select is off, which keeps the base grid from extending the
                    // selection.
                    return true;
                }
            }

            //This allows the user to "stack" enter keys without them being counted if they
            //are not implemented in the code.
            if (m_blnDoneBefore & msg.WParam.ToInt32() != (int)Keys.Return & msg.WParam.ToInt32() != (int)Keys.ControlKey)
            {
                // The flag clears on any key other than Return or the Control key. This lets the
                // Control key of the sent ^{ENTER} chord pass without re-arming the translation.
                m_blnDoneBefore = false;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// MouseDown Event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            DataGrid MyGrid = this;
            System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
            System.Windows.Forms.DataGrid.HitTestInfo MyHT = MyGrid.HitTest(pt);
            int RowCount = 0;
            // Taking focus makes later key messages reach this grid's key handling.
            MyGrid.Focus();
           if (MyGrid.DataSource != null)
           {
               RowCount = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
           }

            if (e.Button == MouseButtons.Right)
            {
                if (this.RightMouseDown != null)
                {
                    // RightMouseDown is raised before the selection moves, so handlers see the old
                    // selection.
                    this.RightMouseDown();
                }
                
                // A right-click on an unselected row replaces the selection with that row, and
                // RowChanging can cancel this. A right-click on a selected row keeps the
                // multi-selection.
                if (MyHT.Row != -1 && !MyGrid.IsSelected(MyHT.Row))
                {
                    System.ComponentModel.CancelEventArgs e2 = new System.ComponentModel.CancelEventArgs();
                    if (RowChanging != null)
                    {
                        RowChanging(this, e2);
                    }
                    if (e2.Cancel)
                    {
                        return;
                    }

                    UnSelectAllRows();
                    MyGrid.CurrentRowIndex = MyHT.Row;
                    MyGrid.Select(MyHT.Row);
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                if (this.LeftMouseDown != null)
                {
                    this.LeftMouseDown();
                }
                //Clicking on Column Header ALWAYS does Sorting and 
                //not selection of any data on the datagrid.
                if ((MyHT.Type == DataGrid.HitTestType.ColumnHeader))
                {
                    // The header click clears every selection, including the current row, before
                    // any sorting.
                    UnSelectAllRows();
                    if (CurrentRowIndex > -1) { UnSelect(CurrentRowIndex); }
                    ResetSelection();

                    if (Control.ModifierKeys == Keys.Control && MyGrid.AllowSorting == true)
                    {
                        string SortString;
                        //DataTable Sorting
                        if (MyGrid.DataSource is System.Data.DataTable)
                        {
                            SortString = ((System.Data.DataTable)(MyGrid.DataSource)).DefaultView.Sort;
                            if (MyGrid.TableStyles.Count > 0 && MyGrid.TableStyles[0].GridColumnStyles.Count > 0)
                            {
                                // MyHT.Column indexes the first table style. Its mapping name is
                                // the sort key.
                                string MappingName = MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName;

                                SortString = this.ColumnSorting(MappingName, SortString);

                                //Pre-check mapping name to see if it matches a column of the datatable that the data comes from.
                                if (((System.Data.DataTable)(MyGrid.DataSource)).Columns.Contains(MappingName))
                                {
                                    ((System.Data.DataTable)(MyGrid.DataSource)).DefaultView.Sort = SortString;
                                }
                            }
                        }
                        //DataView Sorting
                        else if (MyGrid.DataSource is System.Data.DataView)
                        {
                            SortString = ((System.Data.DataView)(MyGrid.DataSource)).Sort;
                            if (MyGrid.TableStyles.Count > 0 && MyGrid.TableStyles[0].GridColumnStyles.Count > 0)
                            {
                                string MappingName = MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName;

                                SortString = this.ColumnSorting(MappingName, SortString);

                                //Pre-check mapping name to see if it matches a column of the datatable that the data comes from.
                                if (((System.Data.DataView)(MyGrid.DataSource)).Table.Columns.Contains(MappingName))
                                {
                                    ((System.Data.DataView)(MyGrid.DataSource)).Sort = SortString;
                                }
                            }
                        }
                        //DataSet Sorting
                        else if (MyGrid.DataSource is System.Data.DataSet)
                        {
                            SortString = ((System.Data.DataSet)(MyGrid.DataSource)).Tables[0].DefaultView.Sort;
                            if (MyGrid.TableStyles.Count > 0 && MyGrid.TableStyles[0].GridColumnStyles.Count > 0)
                            {
                                string MappingName = MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName;
                                                               
                                SortString = this.ColumnSorting(MappingName, SortString);
                                
                                // For a DataSet source, the sort string is read from the first
                                // table, but it is written to the table named by the column's
                                // mapping name, and only when such a table exists.
                                if (FWCom.Common.Data.DataSet.Contains((System.Data.DataSet)(MyGrid.DataSource), MappingName))
                                {
                                    ((System.Data.DataSet)(MyGrid.DataSource)).Tables[MappingName].DefaultView.Sort = SortString;
                                }
                            }
                        }
                        // The return skips the base MouseDown, so a Ctrl-click on a header never
                        // triggers the base sort or a selection. A header click without Ctrl falls
                        // through to the base handling.
                        return;
                    }
                }
                else if ((MyHT.Type == DataGrid.HitTestType.RowHeader))
                {
                    // RowChanging is raised only when the click moves to a different row. The
                    // return skips the base MouseDown so its own selection does not override this
                    // one.
                    if (MyGrid.CurrentRowIndex != MyHT.Row)
                    {
                        System.ComponentModel.CancelEventArgs e2 = new System.ComponentModel.CancelEventArgs();
                        if (RowChanging != null)
                        {
                            RowChanging(this, e2);
                        }
                        if (e2.Cancel)
                        {
                            return;
                        }
                    }
                    LastNonShiftClickedrow = MouseDownHandling(MyGrid, MyHT.Row, LastNonShiftClickedrow, RowCount);
                    MyGrid.CurrentCell = new DataGridCell(MyHT.Row, 0);
                    MyGrid.CurrentRowIndex = MyHT.Row;
                    return;
                }
                else if ((MyHT.Type == DataGrid.HitTestType.Cell))
                {
                    // The flag is set on every cell press, before the checks below. Any move with
                    // the button down then starts a drag when AllowDrag is on.
                    this.m_blnDragEnabled = true;
                    // A press on a read-only column of a collapsed row acts as a row selection.
                    // Returning early keeps the base grid from starting an edit.
                    if (MyGrid.TableStyles.Count > 0 && this.TableStyles[0].GridColumnStyles[MyHT.Column].ReadOnly == true && MyGrid.IsExpanded(MyHT.Row) == false)
                    {
                        if (MyGrid.CurrentRowIndex != MyHT.Row)
                        {
                            System.ComponentModel.CancelEventArgs e2 = new System.ComponentModel.CancelEventArgs();
                            if (RowChanging != null)
                            {
                                RowChanging(this, e2);
                            }
                            if (e2.Cancel)
                            {
                                return;
                            }
                        }
                        LastNonShiftClickedrow = MouseDownHandling(MyGrid, MyHT.Row, LastNonShiftClickedrow, RowCount);
                        MyGrid.CurrentRowIndex = MyHT.Row;
                        return;
                    }
                    else if (this.m_blnTwoClickMode == true)
                    {
                        // In two-click mode, the first click on an unselected row only selects it.
                        // A click on a selected row goes on to the checkbox toggling or the base
                        // edit.
                        if (!MyGrid.IsSelected(MyHT.Row) == true)
                        {
                            if (MyGrid.CurrentRowIndex != MyHT.Row)
                            {
                                System.ComponentModel.CancelEventArgs e2 = new System.ComponentModel.CancelEventArgs();
                                if (RowChanging != null)
                                {
                                    RowChanging(this, e2);
                                }
                                if (e2.Cancel)
                                {
                                    return;
                                }
                            }
                            LastNonShiftClickedrow = MouseDownHandling(MyGrid, MyHT.Row, LastNonShiftClickedrow, RowCount);
                            MyGrid.CurrentRowIndex = MyHT.Row;
                            if (this.TwoClickMode == true || this.ReadOnly == false)
                            {
                                return;
                            }
                        }

                        if (MyGrid.TableStyles.Count > 0 && MyGrid.TableStyles[0].GridColumnStyles.Count > 0)
                        {
                            // This column toggles a value on the parent row reached through the
                            // column's relation, not on the bound row itself.
                            if (MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].GetType() == typeof(FWCom.Windows.Controls.DataGrid.ColumnStyles.DataGridJoinBooleanColumn) & !MyGrid.ReadOnly)
                            {
                                MyGrid.CurrentRowIndex = MyHT.Row;
                                FWCom.Windows.Controls.DataGrid.ColumnStyles.DataGridJoinBooleanColumn MyBoolCol;
                                MyBoolCol = (FWCom.Windows.Controls.DataGrid.ColumnStyles.DataGridJoinBooleanColumn)(MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column]);
                                DataRow dr = ((System.Data.DataRowView)(MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Current)).Row;
                                dr.BeginEdit();
                                DataRow drParent = dr.GetParentRow(MyBoolCol.RelationName);
                                // Convert.ToBoolean turns DBNull into an exception, so the parent
                                // value must be set before toggling.
                                if (System.Convert.ToBoolean(drParent[MyBoolCol.MappingName]) == false)
                                {
                                    drParent[MyBoolCol.MappingName] = true;
                                }
                                else
                                {
                                    drParent[MyBoolCol.MappingName] = false;
                                }
                                drParent.EndEdit();
                                dr.EndEdit();
                                return;
                            }
                            else if ((MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].GetType().BaseType == typeof(DataGridBoolColumn) ||
                                MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].GetType() == typeof(DataGridBoolColumn)) && MyGrid.ReadOnly == false)
                            {
                                // The current row is moved first, so BindingContext.Current below
                                // is the clicked row.
                                MyGrid.CurrentRowIndex = MyHT.Row;
                                DataRow dr = ((System.Data.DataRowView)(MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Current)).Row;
                                if (System.Convert.ToBoolean(dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName]) == false)
                                {
                                    dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName] = true;
                                }
                                else
                                {
                                    dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName] = false;
                                }
                                return;
                            }
                            else if ((MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].GetType().BaseType == typeof(FWCom.Windows.Controls.DataGrid.ColumnStyles.BooleanColumn) ||
                                MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].GetType() == typeof(FWCom.Windows.Controls.DataGrid.ColumnStyles.BooleanColumn)) && MyGrid.ReadOnly == false)
                            {
                                FWCom.Windows.Controls.DataGrid.ColumnStyles.BooleanColumn MyBoolCol;
                                MyBoolCol =
                                    (FWCom.Windows.Controls.DataGrid.ColumnStyles.BooleanColumn)(MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column]);
                                MyGrid.CurrentRowIndex = MyHT.Row;
                                DataRow dr = ((System.Data.DataRowView)(MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Current)).Row;
                                bool currentval = System.Convert.ToBoolean(dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName]);
                                // The value toggles only when the column's DoEdit returns true.
                                // The early return skips the base handling in both cases.
                                if (MyBoolCol.DoEdit() == true)
                                {
                                    if (currentval == false)
                                    {
                                        dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName] = true;
                                    }
                                    else
                                    {
                                        dr[MyGrid.TableStyles[0].GridColumnStyles[MyHT.Column].MappingName] = false;
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }
        #endregion Overrides

        #region CellTips
        public virtual void CreateCellTip(System.Windows.Forms.MouseEventArgs e)
        {
            System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
            System.Windows.Forms.DataGrid.HitTestInfo hit = base.HitTest(pt);
            // The tip text is reset only when the pointer enters a different cell, which avoids
            // resetting it on every mouse move.
            if (hit.Type == DataGrid.HitTestType.Cell && (!(hit.Row == (int)this.m_hitRow) | !(hit.Column == m_hitCol)))
            {
                this.m_hitRow = hit.Row;
                this.m_hitCol = hit.Column;
                // Toggling Active makes the tooltip show the new text.
                if (this.MyToolTip != null & this.MyToolTip.Active == true)
                {
                    this.MyToolTip.Active = false;
                    MyToolTip.SetToolTip(this, this[hit.Row, hit.Column].ToString());
                    MyToolTip.Active = true;
                }
            }
        }
        #endregion CellTips

        #region Methods
        /// <param name="e"></param>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
             // RowChanged is raised only when the row changes, not on column moves. The stored row
             // starts at 0, so the first move onto row 0 raises nothing.
             if (this.m_CurrentRowNum != this.CurrentCell.RowNumber)
            {
                m_CurrentRowNum = this.CurrentCell.RowNumber;
                if (this.RowChanged != null)
                {
                    this.RowChanged(this, e);
                }
            }
        }

        /// <summary>
        /// A method to unselect all selected rows in the grid.
        /// </summary>
        private void UnSelectAllRows()
        {
            System.Windows.Forms.DataGrid MyGrid = this;
            int RowCount = 0;
            if (MyGrid.DataSource != null)
            {
                RowCount = MyGrid.BindingContext[MyGrid.DataSource, MyGrid.DataMember].Count;
            }

            for (int i = 0; i <= RowCount - 1; i++)
            {
            
                // Exceptions from UnSelect are ignored so the loop still reaches every row.
                try
                {
                    MyGrid.UnSelect(i);
                }
                catch
                { 
              }
        }
        }
        #endregion Methods
    }
}
