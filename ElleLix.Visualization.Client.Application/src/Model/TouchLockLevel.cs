namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// How far touch input on a screen is locked. Ordered: a higher value locks more.
    /// </summary>
    public enum TouchLockLevel
    {
        None,
        Partial,
        Full
    }
}
