using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Windows.UserControls
{
	/// <summary>
	/// A record browser over the first table of a DataSet: first, previous, next, last and new
	/// buttons and the position. Every move raises onAction with a BrowserClicked telling the
	/// action; RowIndex is the current row.
	/// </summary>
	public class Browser : UserControl
	{
		#region Members

		private Button firstButton = new Button();
		private Button previousButton = new Button();
		private Button nextButton = new Button();
		private Button lastButton = new Button();
		private Button newButton = new Button();
		private System.Windows.Forms.Label positionLabel = new System.Windows.Forms.Label();
		private DataSet dataSet;
		private int rowIndex = 0;

		#endregion

		#region Events

		public event BrowserAction onAction;

		#endregion

		#region Constructor

		public Browser()
		{
			this.SuspendLayout();
			Button[] buttons = new Button[] { this.firstButton, this.previousButton, this.nextButton, this.lastButton, this.newButton };
			string[] texts = new string[] { "|<", "<", ">", ">|", "*" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Text = texts[i];
				buttons[i].Size = new Size(28, 24);
				buttons[i].Location = new Point(2 + i * 30, 2);
				buttons[i].FlatStyle = FlatStyle.System;
				this.Controls.Add(buttons[i]);
			}
			this.firstButton.Click += delegate { MoveToRow(ClickTypeEventEnum.MoveFirst, 0); };
			this.previousButton.Click += delegate { MoveToRow(ClickTypeEventEnum.MovePrevious, this.rowIndex - 1); };
			this.nextButton.Click += delegate { MoveToRow(ClickTypeEventEnum.MoveNext, this.rowIndex + 1); };
			this.lastButton.Click += delegate { MoveToRow(ClickTypeEventEnum.MoveLast, this.RowCount - 1); };
			this.newButton.Click += delegate { RaiseAction(ClickTypeEventEnum.NewPost); };

			this.positionLabel.Location = new Point(156, 6);
			this.positionLabel.AutoSize = true;
			this.Controls.Add(this.positionLabel);
			this.Size = new Size(320, 28);
			this.ResumeLayout(false);
			UpdatePosition();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets the data browsed; the rows are those of its first table. Setting it moves to
		/// the first row.
		/// </summary>
		public DataSet DataSet
		{
			get { return this.dataSet; }
			set
			{
				this.dataSet = value;
				this.rowIndex = 0;
				UpdatePosition();
			}
		}

		/// <summary>
		/// Gets / sets the current row of the first table. MoveTo shows a row set here.
		/// </summary>
		public int RowIndex
		{
			get { return this.rowIndex; }
			set { this.rowIndex = value; }
		}

		private int RowCount
		{
			get { return (this.dataSet == null || this.dataSet.Tables.Count == 0) ? 0 : this.dataSet.Tables[0].Rows.Count; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Moves to the row RowIndex names and tells the listeners with a MoveTo action.
		/// </summary>
		public void MoveTo()
		{
			UpdatePosition();
			RaiseAction(ClickTypeEventEnum.MoveTo);
		}

		private void MoveToRow(ClickTypeEventEnum clickType, int index)
		{
			if (index < 0 || index >= this.RowCount)
			{
				return;
			}
			this.rowIndex = index;
			UpdatePosition();
			RaiseAction(clickType);
		}

		private void RaiseAction(ClickTypeEventEnum clickType)
		{
			if (this.onAction != null)
			{
				this.onAction(this, new BrowserClicked(clickType));
			}
		}

		private void UpdatePosition()
		{
			int count = this.RowCount;
			this.positionLabel.Text = count == 0 ? "0 / 0" : string.Format("{0} / {1}", this.rowIndex + 1, count);
			this.firstButton.Enabled = this.previousButton.Enabled = this.rowIndex > 0;
			this.nextButton.Enabled = this.lastButton.Enabled = this.rowIndex < count - 1;
		}

		#endregion
	}
}
