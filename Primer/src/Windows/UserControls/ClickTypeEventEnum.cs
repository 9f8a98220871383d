namespace Primer.Windows.UserControls
{
	/// <summary>
	/// Tells SQLCommandBuilder what you do.
	/// </summary>
	public enum ClickTypeEventEnum
	{
		/// <summary>
		/// Moves the cursor to the first record in the database.
		/// </summary>
		MoveFirst = 0,

		/// <summary>
		/// Moves the cursor to the next record in the database.
		/// </summary>
		MoveNext = 1,

		/// <summary>
		/// The cursor moves to the previous record in the database.
		/// </summary>
		MovePrevious = 2,

		/// <summary>
		/// The cursor moves to the last record in the database. 
		/// </summary>
		MoveLast = 3,
        
		/// <summary>
		/// Set this value to ready the current SQLCommandBuilder for inserting a new record in the database.
		/// </summary>
		NewPost = 4,

		/// <summary>
		/// Shows the data at the current cursor position.
		/// </summary>
		ShowData = 5,

		/// <summary>
		/// A button is clicked 
		/// </summary>
		Click = 6,

		/// <summary>
		///  The exit button (on the form) is clicked (not the main button). 
		/// </summary>
		Exit = 7,

		/// <summary>
		/// The cancel button was pressed. This will show the data based on the current cursor position.
		/// </summary>
		Cancel = 8,
		
		
        /// <summary>
        /// Write to the database.
        /// </summary>
        Save = 9,


        /// <summary>
        /// Navigate to a reference in the database, this could be by a combo box entry.
        /// </summary>
        MoveTo = 10,

        /// <summary>
        /// The print button (on the form) is clicked.
        /// </summary>
        Print = 11
	}
}
