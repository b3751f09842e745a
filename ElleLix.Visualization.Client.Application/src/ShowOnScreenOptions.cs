using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Where a layout window is placed on its screen.
    /// </summary>
    public enum LayoutRelativePosition
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
        Custom
    }

    /// <summary>
    /// Whether a layout window takes the layout's size or a custom one.
    /// </summary>
    public enum LayoutRelativeSize
    {
        Layout,
        Custom
    }

    /// <summary>
    /// The layout settings a ShowOnScreen request overrides, with the layout's defaults.
    /// </summary>
    public sealed class ShowOnScreenLayoutOptions
    {
        public bool AutoHideSlideInPanes { get; set; }

        public Color Background { get; set; } = Colors.White;

        public bool CanResize { get; set; } = true;

        public bool CanToggleFullScreen { get; set; } = true;

        public bool DisplayInTaskbar { get; set; } = true;

        public bool HasTitleBar { get; set; } = true;

        public bool KioskMode { get; set; }

        public LayoutState InitialState { get; set; }

        public string Title { get; set; }

        public TitleMode TitleMode { get; set; }

        public LayoutRelativePosition RelativePosition { get; set; } = LayoutRelativePosition.Center;

        /// <summary>
        /// Gets or sets the position within the work area, used with <see cref="LayoutRelativePosition.Custom"/>.
        /// </summary>
        public Point Position { get; set; }

        public LayoutRelativeSize RelativeSize { get; set; }

        /// <summary>
        /// Gets or sets the window size, used with <see cref="LayoutRelativeSize.Custom"/>.
        /// </summary>
        public Size Size { get; set; }
    }

    /// <summary>
    /// The pane settings a ShowOnScreen request overrides for content shown without a layout.
    /// </summary>
    public sealed class ShowOnScreenPaneOptions
    {
        public Color Background { get; set; } = Colors.Transparent;

        /// <summary>
        /// Gets or sets the opacity, from 0 to 1.
        /// </summary>
        public double Opacity { get; set; } = 1;

        public Thickness Padding { get; set; }

        public PaneDisplayMode DisplayMode { get; set; }

        public PaneInteractionMode InteractionMode { get; set; }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; } = ScrollBarVisibility.Disabled;

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Disabled;

        public PaneContentAlignment ContentAlignment { get; set; }

        public bool ShowZoomControl { get; set; }
    }
}
