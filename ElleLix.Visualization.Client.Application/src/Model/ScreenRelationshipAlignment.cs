namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Which edges of a screen line up with those of its neighbor.
    /// </summary>
    public enum ScreenRelationshipAlignment
    {
        /// <summary>
        /// No edge lines up and the screens do not meet at a corner.
        /// </summary>
        None,

        /// <summary>
        /// Both edges across the shared side line up.
        /// </summary>
        Both,

        Top,
        Bottom,
        Left,
        Right,

        /// <summary>
        /// The screens meet only at a corner, the screen above its neighbor.
        /// </summary>
        CornerAbove,

        /// <summary>
        /// The screens meet only at a corner, the screen below its neighbor.
        /// </summary>
        CornerBelow
    }
}
