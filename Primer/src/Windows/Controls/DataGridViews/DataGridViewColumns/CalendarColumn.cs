using System;
using System.Windows.Forms;

namespace Primer.Windows.Controls.DataGridViews.DataGridViewColumns
{
	/// <summary>
	/// A DataGridView column of dates, edited with a DateTimePicker.
	/// </summary>
	public class CalendarColumn : DataGridViewColumn
	{
		public CalendarColumn(string headerText, string mappingName, bool readOnly)
			: base(new CalendarCell())
		{
			this.HeaderText = headerText;
			this.DataPropertyName = mappingName;
			this.Name = mappingName;
			this.ReadOnly = readOnly;
		}
	}

	/// <summary>
	/// A text cell showing a short date, edited with a CalendarEditingControl.
	/// </summary>
	public class CalendarCell : DataGridViewTextBoxCell
	{
		public CalendarCell()
		{
			this.Style.Format = "d";
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			// Mono's text box cell puts its own text box in place of the picker; the date is then
			// edited as text.
			CalendarEditingControl control = this.DataGridView.EditingControl as CalendarEditingControl;
			if (control != null)
			{
				// An empty cell starts the picker at today.
				object value = this.Value;
				control.Value = (value == null || value == DBNull.Value) ? DateTime.Now : Convert.ToDateTime(value);
			}
		}

		public override Type EditType
		{
			get { return typeof(CalendarEditingControl); }
		}

		public override Type ValueType
		{
			get { return typeof(DateTime); }
		}

		public override object DefaultNewRowValue
		{
			get { return DateTime.Now; }
		}
	}

	/// <summary>
	/// The DateTimePicker a CalendarCell is edited with.
	/// </summary>
	public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
	{
		private System.Windows.Forms.DataGridView dataGridView;
		private bool valueChanged = false;
		private int rowIndex;

		public CalendarEditingControl()
		{
			this.Format = DateTimePickerFormat.Short;
		}

		public object EditingControlFormattedValue
		{
			get { return this.Value.ToShortDateString(); }
			set
			{
				if (value is string)
				{
					this.Value = DateTime.Parse((string)value);
				}
			}
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			this.Font = dataGridViewCellStyle.Font;
			this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
			this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
		}

		public int EditingControlRowIndex
		{
			get { return rowIndex; }
			set { rowIndex = value; }
		}

		public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			// The picker keeps the keys that move within it; the grid gets the rest.
			switch (key & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageDown:
				case Keys.PageUp:
					return true;
				default:
					return !dataGridViewWantsInputKey;
			}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
		}

		public bool RepositionEditingControlOnValueChange
		{
			get { return false; }
		}

		public System.Windows.Forms.DataGridView EditingControlDataGridView
		{
			get { return dataGridView; }
			set { dataGridView = value; }
		}

		public bool EditingControlValueChanged
		{
			get { return valueChanged; }
			set { valueChanged = value; }
		}

		public Cursor EditingPanelCursor
		{
			get { return base.Cursor; }
		}

		protected override void OnValueChanged(EventArgs eventargs)
		{
			// Tells the grid the cell is dirty, so the new date is committed.
			valueChanged = true;
			if (this.EditingControlDataGridView != null)
			{
				this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
			base.OnValueChanged(eventargs);
		}
	}
}
