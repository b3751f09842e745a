using System.Collections.Generic;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// The show-content service as the view app and the screen request queue use it.
    /// </summary>
    public interface IShowContent
    {
        /// <summary>
        /// Gets the layouts shown in windows of their own.
        /// </summary>
        IEnumerable<Layout.Model.Layout> TopLayouts { get; }

        /// <summary>
        /// Closes the window of the layout with the given id.
        /// </summary>
        void CloseLayout(string layoutId);

        /// <summary>
        /// Shows the content in a pane, on the given screen when a screen name is given.
        /// </summary>
        void ShowInPane(ShowInPaneParameters parameters, string screenName);

        /// <summary>
        /// Hides the matching content, on the given screen when a screen name is given.
        /// </summary>
        void HideInPanes(ShowInPaneParameters parameters, string screenName);

        /// <summary>
        /// Shows a layout in a window on a screen.
        /// </summary>
        void ShowScreen(ScreenInfo screenInfo);

        /// <summary>
        /// Shows and hides content in the layout of a screen.
        /// </summary>
        void UpdateScreen(ScreenInfo screenInfo);

        /// <summary>
        /// Closes the layout of a screen.
        /// </summary>
        void CloseScreen(ScreenInfo screenInfo);
    }
}
