namespace Primer.Windows.Controls.DataGridViews
{
	/// <summary>
	/// This delegate method is for the ValueChanged event.
	/// </summary>
	public delegate void ValueChangedEventHandler (object sender, FilterDataGridEventArgs e);
}
