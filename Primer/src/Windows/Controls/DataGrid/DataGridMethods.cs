/*
 * Static helpers for a Windows Forms DataGrid bound to a DataSet, DataTable or DataView: counting
 * rows, building a table style of text box columns, committing pending edits, fetching the current
 * DataRow and sizing columns. Row counts come from a DefaultView or DataView, so they follow its
 * filter. GetCurrentRow calls GetNumberOfRows first so that an empty list returns null.
 * AutoSizeGridColumns looks up the style by name in dg.TableStyles, so it works only after the
 * style has been added to the grid.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace Primer.Windows.Controls.DataGrid
{
	public class DataGridMethods
	{
		/// <summary>
		/// The private constructor means the class is used only through its static methods.
		/// </summary>
		private DataGridMethods()
		{

		}

		public static int DataSourceRowsCount(System.Windows.Forms.DataGrid DataSourceDataGrid)
		{
			try
			{
				// For a DataSet only the first table is counted, and any other kind of source
				// counts as 0.
				if (DataSourceDataGrid.DataSource is DataSet)
					return ((DataSet)DataSourceDataGrid.DataSource).Tables[0].DefaultView.Count;
				else if (DataSourceDataGrid.DataSource is DataTable)
					return ((DataTable)DataSourceDataGrid.DataSource).DefaultView.Count;
				else if (DataSourceDataGrid.DataSource is DataView)
					return ((DataView)DataSourceDataGrid.DataSource).Count;
				else
					return 0;
			}
			catch
			{
				// Any exception, such as a DataSet with no tables, also reads as 0 rows.
				return 0;
			}
		}

		public static DataGridTableStyle StandardDataGridTableStyle(string DataTableName, bool RowHeadersVisible, bool ColumnHeadersVisible)
		{
			DataGridTableStyle ts = new DataGridTableStyle();

			// The style applies only to a source list whose name matches this mapping name.
			ts.MappingName = DataTableName;
			ts.AlternatingBackColor = System.Drawing.Color.WhiteSmoke;
			ts.RowHeadersVisible = RowHeadersVisible;
			ts.ColumnHeadersVisible = ColumnHeadersVisible;

			return ts;
		}

		public static void AddDataGridTextBoxColumnToDataGridTableStyle(DataGridTableStyle ts, string HeaderText, string MappingName, string NullText, bool readOnly)
		{
			ts.GridColumnStyles.Add(new Primer.Windows.Controls.DataGrid.ColumnStyles.DataGridTextBoxColumn(HeaderText, MappingName, NullText, readOnly));
		}

		/// <summary>
		/// This function makes thi DataGrid "lose" the focus in the cells, so that changes made to the cells are commited into the Data Source
		/// </summary>
		/// <param name="dg"></param>
		public static void EndEdit(System.Windows.Forms.DataGrid dg)
		{
			if (dg.TableStyles.Count > 0)
			{
				for (int c = 0; c < dg.TableStyles[0].GridColumnStyles.Count - 1; c++)
				{
					// Commits the edit of each column style visited, at the current row of the
					// first table style.
					dg.EndEdit(dg.TableStyles[0].GridColumnStyles[c], dg.CurrentRowIndex, false);
				}
			}

			dg.EndEdit(null, dg.CurrentRowIndex, false);

			// Finally commits through the grid's currency manager for its DataSource and
			// DataMember.
			if (dg.DataSource != null)
				if (dg.DataMember != null || dg.DataMember.Length > 0)
					dg.BindingContext[dg.DataSource, dg.DataMember].EndCurrentEdit();

		}

		/// <summary>
		/// Gets the current DataRow for the selected DataRowView in the System.Windows.Forms.DataGrid
		/// </summary>
		/// <param name="dg"></param>
		/// <returns></returns>
		public static DataRow GetCurrentRow(System.Windows.Forms.DataGrid dg)
		{
			if (GetNumberOfRows(dg) > 0)
				return ((DataRowView)dg.BindingContext[dg.DataSource, dg.DataMember].Current).Row;
			else
				return null;
		}

		/// <summary>
		/// Gets the number of rows in the System.Windows.Forms.DataGrid's DataSource
		/// </summary>
		/// <param name="dg"></param>
		/// <returns></returns>
		public static int GetNumberOfRows(System.Windows.Forms.DataGrid dg)
		{
			if (dg.DataSource is DataSet)
				return ((DataSet)dg.DataSource).Tables[0].DefaultView.Count;
			else if (dg.DataSource is DataTable)
				return ((DataTable)dg.DataSource).DefaultView.Count;
			else if (dg.DataSource is DataView)
				return ((DataView)dg.DataSource).Count;
			else
				return 0;

		}

		/// <summary>
		/// Resizes DataGridColumns to fit their content
		/// </summary>
		public static void AutoSizeGridColumns(System.Windows.Forms.DataGrid dg, string TableStyle_TableName, bool ShowEmptyColumns)
		{
			float w;
			int totRows = 0;
			int i = 0;

			int totCols = 0;
			int j = 0;

			totCols = dg.TableStyles[TableStyle_TableName].GridColumnStyles.Count;

			// For a DataSet the table is chosen by the style name, not by index. With any other
			// source totRows stays 0, so no cells are measured.
			if (dg.DataSource is DataSet)
				totRows = ((DataSet)dg.DataSource).Tables[TableStyle_TableName].DefaultView.Count;
			else if (dg.DataSource is DataTable)
				totRows = ((DataTable)dg.DataSource).DefaultView.Count;
			else if (dg.DataSource is DataView)
				totRows = ((DataView)dg.DataSource).Count;

			Graphics g;
			System.Drawing.StringFormat StrFormat = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);

			SizeF size, sizeColumnHeading;
			do
			{
				// Bool columns get a fixed 50 and a column mapped to "COLOR" gets 15. Neither is
				// measured.
				if (dg.TableStyles[TableStyle_TableName].GridColumnStyles[j] is System.Windows.Forms.DataGridBoolColumn)
					w = 50;
				else if (dg.TableStyles[TableStyle_TableName].GridColumnStyles[j].MappingName == "COLOR")
					w = 15;
				else
				{
					w = 0;
					g = Graphics.FromHwnd(dg.Handle);

					// Example: a 80-wide header becomes 105 when sorting is allowed and 92 when
					// not. A widest cell of 120 then raises it to 130.
					sizeColumnHeading = g.MeasureString(dg.TableStyles[TableStyle_TableName].GridColumnStyles[j].HeaderText, dg.HeaderFont, 500, StrFormat);
					if (sizeColumnHeading.Width > w)
					{
						if (dg.AllowSorting)
							w = sizeColumnHeading.Width + 25;
						else
							w = sizeColumnHeading.Width + 12;
					}

					bool hasText = false;
					if (dg.VisibleRowCount != 0 && totRows > 0)
					{
						do
						{
							// A null cell ends the whole method, so later columns keep their
							// widths.
							if (dg[i, j] == null)
							{
								g.Dispose();
								return;
							}

							size = g.MeasureString(dg[i, j].ToString(), dg.Font, 500, StrFormat);
							if (dg[i, j].ToString() != "")
								hasText = true;
							if (size.Width + 10 > w)
								w = size.Width + 10;
							i++;
						}
						while (i < totRows);

						// A column with no text shrinks to 1 unless ShowEmptyColumns is set.
						if (!hasText && !ShowEmptyColumns)
							w = 1;
					}
					g.Dispose();
				}
				// Convert.ToInt32 rounds half to even, so 92.5 becomes 92.
				dg.TableStyles[TableStyle_TableName].GridColumnStyles[j].Width = Convert.ToInt32(w);

				j++;
				// Resets the row index so the next column is measured from row 0.
				i = 0;
			} while (j < totCols);


		}


		/// <summary>
		/// Sets the width of a single DataGridColumn
		/// </summary>
		public static void SetSizeGridColumns(System.Windows.Forms.DataGrid dg, string TableStyle_TableName, int Col, float ColWidth)
		{
			dg.TableStyles[TableStyle_TableName].GridColumnStyles[Col].Width = Convert.ToInt32(ColWidth);
		}
	}
}
