namespace Primer.Windows.Controls.DataGridViews
{
	/// <summary>
	/// Defines the reason for the last filter change
	/// </summary>
    public enum FilterChangeEnum
    {
        /// <summary>
        /// Gives the reason for the last filter change, numbered from 0 in declaration order.
        /// </summary>
        ColumnChanged,
        FilterCleared,
        FilterChanged,
        FilterSet,
        BindingSourceChanged
    }
}
