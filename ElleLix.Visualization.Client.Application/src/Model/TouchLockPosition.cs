namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Edge of the screen where the touch lock control is shown.
    /// </summary>
    public enum TouchLockPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
