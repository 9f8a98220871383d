using System;
using System.Windows.Forms;

namespace Primer.Windows.Controls.DataGridViews.DataGridViewColumns
{
	/// <summary>
	/// A link column of a Primer DataGridView, as DataGridView.AddLinkColumn adds it.
	/// </summary>
	public class LinkDataGridViewColumn : DataGridViewLinkColumn
	{
		public LinkDataGridViewColumn(System.Windows.Forms.DataGridView dataGridView)
			: base()
		{
			// The column text, always underlined, is this column's look. It is set on the cell
			// template, which (unlike the column's own setters under Mono) needs no grid yet.
			DataGridViewLinkCell template = (DataGridViewLinkCell)this.CellTemplate;
			template.UseColumnTextForLinkValue = true;
			template.LinkBehavior = LinkBehavior.AlwaysUnderline;
		}
	}
}
