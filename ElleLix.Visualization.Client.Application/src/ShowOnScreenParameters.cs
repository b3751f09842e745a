using System.Collections.Generic;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Represents a set of parameters that are used when the ShowOnScreenAction inside an action script is invoked.
    /// </summary>
    public sealed class ShowOnScreenParameters
    {
        public ShowOnScreenParameters()
        {
            // CustomProperties is get-only and created here, so it is never null; callers add
            // entries to it rather than replace it.
            CustomProperties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the assembly-qualified name of the content type, or the name of the layout in the layouts table.
        /// </summary>
        /// <value>The content.</value>
        public string Content { get; set; }

        public string Screen { get; set; }

        public string LayoutId { get; set; }

        public ShowOnScreenLayoutOptions LayoutOptions { get; set; }

        public ShowOnScreenPaneOptions PaneOptions { get; set; }

        public IDictionary<string, object> CustomProperties { get; }
    }
}
