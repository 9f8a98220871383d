using System;
using System.Windows.Forms;

namespace Primer.Windows.Controls.DataGridViews.DataGridViewColumns
{
	/// <summary>
	/// A link column of a Primer DataGridView. Its cells show the column text (the header text
	/// unless Text is set); a click opens the link held by the hidden column bound to the same
	/// property that DataGridView.AddLinkColumn adds next to it.
	/// </summary>
	public class LinkDataGridViewColumn : DataGridViewLinkColumn
	{
		private System.Windows.Forms.DataGridView owner;

		public LinkDataGridViewColumn(System.Windows.Forms.DataGridView dataGridView)
			: base()
		{
			this.owner = dataGridView;
			// The column text, always underlined, is this column's look. It is set on the cell
			// template, which (unlike the column's own setters under Mono) needs no grid yet.
			DataGridViewLinkCell template = (DataGridViewLinkCell)this.CellTemplate;
			template.UseColumnTextForLinkValue = true;
			template.LinkBehavior = LinkBehavior.AlwaysUnderline;
			this.owner.ColumnAdded += new DataGridViewColumnEventHandler(this.OnOwner_ColumnAdded);
			this.owner.CellContentClick += new DataGridViewCellEventHandler(this.OnOwner_CellContentClick);
		}

		private void OnOwner_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			if (e.Column == this && string.IsNullOrEmpty(this.Text))
			{
				this.Text = this.HeaderText;
			}
		}

		private void OnOwner_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex != this.Index || this.Index + 1 >= this.owner.Columns.Count)
			{
				return;
			}

			object link = this.owner.Rows[e.RowIndex].Cells[this.Index + 1].Value;
			if (link != null && link != DBNull.Value && link.ToString().Length > 0)
			{
				((DataGridViewLinkCell)this.owner.Rows[e.RowIndex].Cells[this.Index]).LinkVisited = true;
				System.Diagnostics.Process.Start(link.ToString());
			}
		}
	}
}
