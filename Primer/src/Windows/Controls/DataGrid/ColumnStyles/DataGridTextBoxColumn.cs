using System.Windows.Forms;
using System.ComponentModel;

namespace Primer.Windows.Controls.DataGrid.ColumnStyles
{
	/// <summary>
	/// A DataGridTextBoxColumn that catches Tab keystrokes
	/// </summary>

	public class DataGridTextBoxColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// Hides the inherited KeyDown event; handlers attached through this type go to this field,
		/// which nothing in this class raises.
		/// </summary>
		public new event KeyEventHandler KeyDown;

		/// <summary>
		/// Gets sets the HeaderText of the column.
		/// </summary>
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("HeaderText of the object, which is what will populate the header row in the datagrid")]
		public new string HeaderText
		{
			get { return base.HeaderText; }
			set { base.HeaderText = value; }
		}

		/// <summary>
		/// Gets sets the MappingName of the column.
		/// </summary>
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("Maping Name of the column in the DataGridView")]
		public new string MappingName
		{
			get { return base.MappingName; }
			set { base.MappingName = value; }
		}

		/// <summary>
		/// Gets or sets the column's isReadOnly property. Inherited from parent.
		/// </summary>
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("IsReadOnly of the column in the DataGridView")]
		public bool isReadOnly
		{
			get { return base.ReadOnly; }
			set { base.ReadOnly = value; }
		}

		/// <summary>
		/// Gets or sets the column's null text(is displayed if the field is left empty)
		/// </summary>
		public new string NullText
		{
			get { return base.NullText; }
			set { base.NullText = value; }
		}

		/// <summary>
		/// Constructor override for handling ctx + v
		/// </summary>
		public DataGridTextBoxColumn(string _HeaderText, string _MappingName, string _NullText) : base()
		{
			HeaderText = _HeaderText;
			MappingName = _MappingName;
			NullText = _NullText;
		}

		/// <summary>
		/// Same as the three-argument constructor, plus setting the read-only flag.
		/// </summary>
		public DataGridTextBoxColumn(string _HeaderText, string _MappingName, string _NullText, bool _ReadOnly)
			: base()
		{
			HeaderText = _HeaderText;
			MappingName = _MappingName;
			NullText = _NullText;
			isReadOnly = _ReadOnly;
		}
	}
}
