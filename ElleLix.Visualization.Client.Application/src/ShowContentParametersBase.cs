using System;
using System.Windows;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Parameters common to the requests that show content.
    /// </summary>
    public abstract class ShowContentParametersBase
    {
        /// <summary>
        /// Gets or sets the element the request comes from.
        /// </summary>
        public FrameworkElement Source { get; set; }

        /// <summary>
        /// Gets or sets the callback run on each display the request creates, before it is shown.
        /// </summary>
        public Action<View.Display> OnInitializeDisplay { get; set; }
    }
}
