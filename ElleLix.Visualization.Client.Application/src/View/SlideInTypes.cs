namespace ElleLix.Visualization.Client.Application.View
{
    using System;

    /// <summary>
    /// The state of a slide-in window.
    /// </summary>
    public enum SlideInState
    {
        Closed,
        Opening,
        Open,
        Closing
    }

    /// <summary>
    /// The direction of a three-finger swipe.
    /// </summary>
    public enum TouchGestureDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// Tells on which screen a slide-in pane opened or closed.
    /// </summary>
    public class SlideInPaneEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the name of the screen of the layout that holds the pane.
        /// </summary>
        public string ScreenName { get; set; }
    }
}
