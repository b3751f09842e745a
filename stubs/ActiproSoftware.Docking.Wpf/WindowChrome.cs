// Stand-in for the third-party themes' WindowChrome: the chrome settings attached to a window
// (caption buttons, outer glow, resize border). Here the settings are only stored.
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public class WindowChrome : DependencyObject
    {
        public static readonly DependencyProperty ChromeProperty = DependencyProperty.RegisterAttached(
            "Chrome", typeof(WindowChrome), typeof(WindowChrome), new PropertyMetadata(null));

        public bool HasMaximizeButton { get; set; } = true;

        public bool HasMinimizeButton { get; set; } = true;

        public bool HasCloseButton { get; set; } = true;

        public bool HasOuterGlow { get; set; } = true;

        public object StyleKey { get; set; }

        public Thickness ResizeBorderThickness { get; set; }

        public static WindowChrome GetChrome(Window window)
        {
            return (WindowChrome)window.GetValue(ChromeProperty);
        }

        public static void SetChrome(Window window, WindowChrome chrome)
        {
            window.SetValue(ChromeProperty, chrome);
        }
    }
}
