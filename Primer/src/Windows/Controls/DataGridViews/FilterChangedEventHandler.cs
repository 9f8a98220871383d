namespace Primer.Windows.Controls.DataGridViews
{
	/// <summary>
	/// This delegate method is for the FilterChanged event.
	/// </summary>
	public delegate void FilterChangedEventHandler (object sender, FilterDataGridEventArgs e);
}
