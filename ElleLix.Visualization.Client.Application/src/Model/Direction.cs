namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Direction in which a context property shares its value.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// The value flows in from the shared value (one way).
        /// </summary>
        In,

        /// <summary>
        /// The value flows out to the shared value (one way to source).
        /// </summary>
        Out,

        /// <summary>
        /// The value flows both ways.
        /// </summary>
        InOut
    }
}
