namespace ElleLix.Visualization.Client.Application.View
{
    using System.Windows;
    using ElleLix.Client.CommonUtil;

    /// <summary>
    /// Defines a base ACF viewer window.
    /// </summary>
    public class AcfWindowBase : UserActivityWindow
    {
        private SlideInHostWindow slideInHostWindow;

        /// <summary>
        /// Gets or sets the Slide-In Host Window of the QuickView
        /// </summary>
        internal SlideInHostWindow SlideInHostWindow
        {
            get
            {
                return this.slideInHostWindow;
            }

            set 
            { 
                this.slideInHostWindow = value; 
            }
        }

        /// <summary>
        /// initializes the SlideInHostWindow for the AcfWindow.
        /// </summary>
        /// <param name="layout">The layout of the Acf Window.</param>
        protected void InitializeSlideInHostWindow(Layout.Model.Layout layout)
        {
            // Content must already be a FrameworkElement when this runs, since its SizeChanged is
            // subscribed next.
            this.slideInHostWindow = new SlideInHostWindow(layout);

            // Slide-in windows are set up on Loaded because they are initialized against this
            // window.
            this.Loaded += this.OnWindowLoaded;
            (this.Content as FrameworkElement).SizeChanged += this.AcfWindowBase_ContentSizeChanged;
        }

        private void AcfWindowBase_ContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateSlideInDockWindowDimensions();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // The content handler is removed so the closed window is not reached through its
            // content.
            if (this.Content != null)
            {
                (this.Content as FrameworkElement).SizeChanged -= this.AcfWindowBase_ContentSizeChanged;
            }

            this.Loaded -= this.OnWindowLoaded;
            base.OnClosed(e);
        }

        protected override void OnStateChanged(System.EventArgs e)
        {
            // Minimizing closes any open slide-in pane.
            if (this.WindowState == WindowState.Minimized && this.slideInHostWindow != null)
            {
                this.slideInHostWindow?.CloseSlideInPane();
            }

            // Maximizing or restoring recomputes the slide-in dimensions from the new content
            // size.
            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                if (this.slideInHostWindow != null)
                {
                    this.UpdateSlideInDockWindowDimensions();
                }
            }

            base.OnStateChanged(e);
        }

        /// <summary>
        /// Handle loaded window event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Loaded event argumnets</param>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // This is a no-op until InitializeSlideInHostWindow has created the host.
            this.slideInHostWindow?.InitializeSlideInWindows(this);
        }

        private void UpdateSlideInDockWindowDimensions()
        {
            this.slideInHostWindow?.UpdateDimensionsBasedOnMainWindow(this.Content as FrameworkElement);
        }

        /// <summary>
        /// Reload all slide-in window.
        /// It may need to be called for eg. when we have SlideInArea into ControlModule or QuickView and ControlModule or QuickView gets reloaded
        /// </summary>
        protected internal void ReloadSlideInWindows()
        {
            // This re-runs the same setup as on Loaded, for content that was rebuilt after the
            // window loaded.
            this.slideInHostWindow?.InitializeSlideInWindows(this);
        }

        /// <summary>
        /// Derived windows call this after a move so the slide-in windows follow the content.
        /// </summary>
        protected void OnWindowMoved()
        {
            this.UpdateSlideInDockWindowDimensions();
        }
    }
}
