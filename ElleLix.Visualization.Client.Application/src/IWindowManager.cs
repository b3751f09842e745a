using System.Collections.Generic;
using System.Windows;
using ElleLix.Client.Navigation;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Application.View;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Keeps the windows of the shown layouts by layout id.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Gets the layouts shown in windows of their own, popups excluded.
        /// </summary>
        IEnumerable<Layout.Model.Layout> TopLayouts { get; }

        Layout.Model.Layout GetLayout(string layoutId);

        /// <summary>
        /// Gets the top-level layout that shows the element.
        /// </summary>
        Layout.Model.Layout GetSourceLayout(FrameworkElement source);

        string GetLayoutID(string screenName);

        Window FindWindow(string name);

        AcfWindow GetTopWindow(Layout.Model.Layout layout);

        Window GetWindowByScreenName(string screenName);

        AcfWindow CreateWindowForLayout(Layout.Model.Layout layout, NavigationModel navigationModel, Screen screen, string layoutId);

        void UpdateLayoutAndWindow(Layout.Model.Layout layout, NavigationModel navigationModel, string layoutId);

        AcfWindow CreatePopupWindow(ShowPopupContentParameters parameters, Window owner, Layout.Model.Layout layout, NavigationModel navModel);

        /// <summary>
        /// Reserves the given layout id, or a new one when none is given.
        /// </summary>
        string GenerateLayoutId(string layoutId);

        void CloseLayout(string layoutId);
    }
}
