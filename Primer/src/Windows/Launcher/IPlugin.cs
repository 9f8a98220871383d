using System.Windows.Forms;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Represents a plugin
	/// </summary>
	public interface IPlugin: IAction, IInit
	{
		//Default init method called on application start up
		void Init();
	}
}
