namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Summary description for IInit.
	/// </summary>
	public interface IInit
	{
		/// <summary>
		/// sender is the object doing the initialisation.
		/// </summary>
		void Init(object sender);
	}
}
