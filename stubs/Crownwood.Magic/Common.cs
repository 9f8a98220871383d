// Stand-in for Crownwood Magic's Crownwood.Magic.Common enums that the Primer launcher passes on:
// the visual style of menus and docking windows, and the direction of menu bars and tab groups.
namespace Crownwood.Magic.Common
{
    /// <summary>
    /// Drawing style of menus and docking windows; the stand-in draws both with WinForms' own look.
    /// </summary>
    public enum VisualStyle
    {
        IDE
    }

    /// <summary>
    /// Direction in which a menu bar lays out its items, or a tab group sequence its groups.
    /// </summary>
    public enum DirectionEnum
    {
        Vertical,
        Horizontal
    }
}
