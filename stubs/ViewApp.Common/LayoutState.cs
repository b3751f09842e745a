// Stand-in for the layout model's LayoutState: the window state a layout is shown in.
namespace ElleLix.Visualization.Layout.Model
{
    public enum LayoutState
    {
        Normal,
        Maximized,
        Minimized,
        FullScreen,
        FloatingInWindow
    }
}
