#define CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleLix.Visualization.Client.Application.View
{
    /// <summary>
    /// Wrapper for scrollview exposing easily bindable dependency properties for scroll offsets.
    /// </summary>
    public class CustomScrollViewer : ScrollViewer
    {
        /// <summary>
        /// The dependency property for the current vertical scroll offset of the scrollviewer.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
        public static DependencyProperty CurrentVerticalOffsetProperty = DependencyProperty.Register("CurrentVerticalOffset", typeof(double), typeof(CustomScrollViewer), new PropertyMetadata(new PropertyChangedCallback(OnVerticalChanged)));

        /// <summary>
        /// The dependency property for the current horizontal scroll offset of the scrollviewer.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
        public static DependencyProperty CurrentHorizontalOffsetProperty = DependencyProperty.Register("CurrentHorizontalOffset", typeof(double), typeof(CustomScrollViewer), new PropertyMetadata(new PropertyChangedCallback(OnHorizontalChanged)));

        /// <summary>
        /// Determines wether or not to scroll to the viewport offsets when the scroll position changes.
        /// </summary>
        public bool IgnoreCenterScrollViewer { get; set; }

        /// <summary>
        /// Gets or sets the current vertical scroll offset of the scrollviewer.
        /// </summary>
        public double CurrentVerticalOffset
        {
            get
            {
                // Defaults to 0 until set, since the registration gives no default value.
                return (double)this.GetValue(CurrentVerticalOffsetProperty);
            }

            set
            {
                // Setting an equal value raises no change callback, so the viewer is not scrolled
                // again. User scrolling never writes back to this property, so it only feeds
                // offsets into the viewer.
                this.SetValue(CustomScrollViewer.CurrentVerticalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current horizontal scroll offset of the scrollviewer.
        /// </summary>
        public double CurrentHorizontalOffset
        {
            get
            {
                return (double)this.GetValue(CurrentHorizontalOffsetProperty);
            }

            set
            {
                this.SetValue(CustomScrollViewer.CurrentHorizontalOffsetProperty, value);
            }
        }

        /// <summary>
        /// This method is called when the current vertical offset changes to set the scrollviewer to the new offset.
        /// </summary>
        /// <param name="d">The dependency object that the property changed on.</param>
        /// <param name="e">The arguments containing the new and old values.</param>
        private static void OnVerticalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomScrollViewer)d).ScrollToVerticalOffset((double)e.NewValue);
        }

        /// <summary>
        /// This method is called when the current horizontal offset changes to set the scrollviewer to the new offset.
        /// </summary>
        /// <param name="d">The dependency object that the property changed on.</param>
        /// <param name="e">The arguments containing the new and old values.</param>
        private static void OnHorizontalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomScrollViewer)d).ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Overrides the default keyboard control implementation in WPF scrollviewers. 
        /// Releases the keyboard control to the rest of the application so the keyboard can be used to navigate the application and activate buttons, hyperlinks, etc.
        /// </summary>
        /// <param name="e">Key event arguments, not used.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Overrides the default keyboard control implementation in WPF scrollviewers. 
        /// Releases the keyboard control to the rest of the application so the keyboard can be used to navigate the application and activate buttons, hyperlinks, etc.
        /// </summary>
        /// <param name="e">Key event arguments, not used.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Completely disable mouse wheel scrolling in this control
        /// </summary>
        /// <param name="e">Mouse event arguments, not used.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Extends the base event to scroll to the viewport offsets unless this is ignored.
        /// </summary>
        /// <param name="e">Event arguments containing scroll behavior, vertical and horzontal scroll dimensions and size changes.</param>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // The base call comes first so ScrollChanged listeners still get the event before the
            // offsets are moved again below.
            base.OnScrollChanged(e);
            if (IgnoreCenterScrollViewer == false)
            {
                // The offsets are set to one viewport size, not to zero. With a 300-wide viewport
                // over a 900-wide extent, offset 300 shows the middle third.
                ScrollToHorizontalOffset(ViewportWidth);
                ScrollToVerticalOffset(ViewportHeight);
            }
        }

        /// <summary>
        /// On left mouse down scroll to the viewport offsets.
        /// </summary>
        /// <param name="e">The argument containing parameters of the mouse down event. Not used.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Base handling is skipped, and this re-centers even when IgnoreCenterScrollViewer is
            // set.
            ScrollToHorizontalOffset(ViewportWidth);
            ScrollToVerticalOffset(ViewportHeight);
        }
    }
}
