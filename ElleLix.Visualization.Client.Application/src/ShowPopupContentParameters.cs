using System.Windows;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Represents a set of options passed to the IApplication.ShowPopupContent method.
    /// </summary>
    public sealed class ShowPopupContentParameters : ShowContentParametersBase
    {
        /// <summary>
        /// Gets or sets the location, in pixels, of the window within the workspace area.
        /// </summary>
        /// <value>The location.</value>
        public Rect Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window has a title bar with an optional close button.
        /// </summary>
        /// <value><c>true</c> if this instance has title bar; otherwise, <c>false</c>.</value>
        public bool HasTitleBar { get; set; }

        /// <summary>
        /// Gets or sets the title of the window. If the HasTitleBar property is set to false, this value is not used.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the popup can be resized. If set to false, the window will not have maximize/restore or minimize buttons, the resize adornment will not be available, and the popup window will not be resizable by the user.
        /// </summary>
        /// <value><c>true</c> if this instance can resize; otherwise, <c>false</c>.</value>
        public bool CanResize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the popup should have a title bar with a close button.  If set to false, the popup window will not have a close button. Defaults to false.
        /// </summary>
        /// <value><c>true</c> if this instance has close button; otherwise, <c>false</c>.</value>
        public bool HasCloseButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the popup as a modal window.
        /// </summary>
        /// <value><c>true</c> if this instance is modal; otherwise, <c>false</c>.</value>
        public bool IsModal { get; set; }

        /// <summary>
        /// Gets or sets the owning object. This is a string that represents the owner of the popup object. If set, it can be used by layout relationships to show and hide popups when given conditions are met.
        /// </summary>
        /// <value>The owning object.</value>
        public string OwningObject { get; set; }
    }
}
