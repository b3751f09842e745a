namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Edge of the screen the taskbar is docked to.
    /// </summary>
    public enum TaskbarPosition
    {
        Bottom,
        Top,
        Left,
        Right
    }
}
