namespace Primer.Windows.Controls
{
	/// <summary>
	/// Summary description for IUserControlsSettingsBehaviour.
	/// </summary>
	public interface IUserControlsSettingsBehaviour
	{
		/// <summary>
		/// Whether notifications are enabled.
		/// </summary>
		bool NotificationsEnabled
		{
			get;
			set;
		}
	}
}
