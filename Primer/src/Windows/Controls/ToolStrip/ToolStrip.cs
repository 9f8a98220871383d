/*
 * Subclasses the Windows Forms tool strip without adding any behaviour.
 */
namespace Primer.Windows.Controls.ToolStrip
{
    public class ToolStrip : System.Windows.Forms.ToolStrip
    {
    }
}
