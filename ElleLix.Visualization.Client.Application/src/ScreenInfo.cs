using System.Collections.Generic;
using ElleLix.Client.Navigation;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// A request about the layout of a screen, handled by the show-content service.
    /// </summary>
    public class ScreenInfo
    {
        /// <summary>
        /// Gets or sets the name of the screen.
        /// </summary>
        public string ScreenName { get; set; }

        /// <summary>
        /// Gets or sets the id of the layout shown on the screen.
        /// </summary>
        public string LayoutId { get; set; }

        /// <summary>
        /// Gets or sets the content actions to run in the screen's layout.
        /// </summary>
        public IEnumerable<ScreenContentInfo> AssociatedContentList { get; set; }

        /// <summary>
        /// Gets or sets the order the contents of multi-content panes are sorted to afterwards.
        /// </summary>
        public IEnumerable<MCPOrderInfo> MCPOrderInfo { get; set; }
    }

    /// <summary>
    /// A request to show a layout in a window on a screen.
    /// </summary>
    public class ShowScreenInfo : ScreenInfo
    {
        public ShowOnScreenParameters Parameters { get; set; }
    }

    /// <summary>
    /// A request, through the view app's API, to show content.
    /// </summary>
    public class ShowContentOnScreenInfo : ScreenInfo
    {
        public ElleLix.Client.ViewApp.ContentInfo ContentInfo { get; set; }
    }

    /// <summary>
    /// A request, through the view app's API, to hide content.
    /// </summary>
    public class HideContentOnScreenInfo : ScreenInfo
    {
        public ElleLix.Client.ViewApp.ContentInfo ContentInfo { get; set; }
    }

    /// <summary>
    /// The order of the contents of a multi-content pane.
    /// </summary>
    public class MCPOrderInfo
    {
        public string MCPName { get; set; }

        public IEnumerable<string> ContentNames { get; set; }
    }
}
