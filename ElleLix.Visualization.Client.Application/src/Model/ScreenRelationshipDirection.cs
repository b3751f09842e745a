namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Side of its neighbor on which a screen lies.
    /// </summary>
    public enum ScreenRelationshipDirection
    {
        Left,
        Right,
        Above,
        Below
    }
}
