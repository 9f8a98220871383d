namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for IProperty.
	/// </summary>
	public interface IProperty
	{
        /// <summary>
        /// Get-only, so a property's name is fixed once created.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// The Value of the IProperty.
        /// </summary>
        object Value
        {
            get; set;
        }

        /// <summary>
        /// The Description of the IProperty.
        /// </summary>
        string Description
        {
            get; set;
        }
    }
}
