/*
 * Hosts one slide-in pane per window edge over the owner window's content, keeping a SlideInWindow
 * for each edge in a dictionary keyed by PaneSplitDirection. InitializeSlideInWindows must run
 * first: it sets the owner, shows and sizes the host over the parent content, adds a zero-sized
 * placeholder tool window to each edge's auto-hide containers and creates the slide-in windows.
 * Panes are opened from dock-site popup events, arrow hotkeys and three-finger gestures, always
 * through OpenSlideInPane, which closes any active pane first so at most one is active.
 * CloseSlideInPane resets the shared state (ActiveSlideInWindow, IsSlideInPaneActive) that the
 * Esc, gesture and command paths check, and restores the focus saved at open time.
 */
namespace ElleLix.Visualization.Client.Application.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ActiproSoftware.Windows.Controls.Docking;
    using ElleLix.Client.CommonTypes;
    using ElleLix.Client.CommonUtil;
    using ElleLix.Client.ViewApp;
    using ElleLix.Diagnostics;
    using ElleLix.Visualization.Client.Application.Model;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Model;

    /// <summary>
    /// Window to host auto-hide tool windows docked on window edge
    /// </summary>
    public partial class SlideInHostWindow : UserActivityWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Minimum absolute cumulative translation along the gesture's axis before a three-finger
        /// gesture acts; for example a Left gesture with X translation -30 does nothing, while -60
        /// opens or closes the pane.
        /// </summary>
        private const int SlideInPaneGestureThreshold = 50;

        /// <summary>
        /// Identifies the read-only IsSlideInPaneActive dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSlideInPaneActiveProperty;

        /// <summary>
        /// Key needed to set the read-only IsSlideInPaneActive property; only this class holds it,
        /// so other code can read the value but not set it.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Static read-only fields are not constants")]
        private static readonly DependencyPropertyKey isSlideInPaneActivePropertyKey;
        /// <summary>
        /// Filled by InitializeSlideInPane; an edge whose layout pane is null gets no entry, so
        /// every lookup uses TryGetValue and copes with a null result.
        /// </summary>
        private readonly Dictionary<PaneSplitDirection, SlideInWindow> slideInWindows = new Dictionary<PaneSplitDirection, SlideInWindow>();
        /// <summary>
        /// Supplies the four edge panes at initialization and the screen name sent with every open
        /// and close event.
        /// </summary>
        private readonly Layout layout;
        /// <summary>
        /// Element inside this host that had keyboard focus when a pane opened; CloseSlideInPane
        /// gives focus back to it, or to the owner when it is null or is the host itself.
        /// </summary>
        private IInputElement prevFocusElement;
        /// <summary>
        /// Set when a gesture starts and reset to None on completion; it picks which translation
        /// axis ThreeFingerGestureDelta measures.
        /// </summary>
        private TouchGestureDirection gestureDirection;
        private ICommand closeSlideInPaneCommand;
        /// <summary>
        /// The one pane currently open, or null; written only through the ActiveSlideInWindow
        /// property so PropertyChanged is raised.
        /// </summary>
        private SlideInWindow activeSlideInWindow;
        /// <summary>
        /// Pane the current gesture targets; cleared once it has opened or closed a pane, so one
        /// gesture acts at most once.
        /// </summary>
        private SlideInWindow touchSlideInWindow;

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "WPF")]
        static SlideInHostWindow()
        {
            // Default false, so no pane counts as active until OpenSlideInPane sets it.
            isSlideInPaneActivePropertyKey = DependencyProperty.RegisterReadOnly("IsSlideInPaneActive", typeof(bool), typeof(SlideInHostWindow), new FrameworkPropertyMetadata(false));
            IsSlideInPaneActiveProperty = isSlideInPaneActivePropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SlideInHostWindow" /> class.
        /// </summary>
        /// <param name="layout">the layout</param>
        internal SlideInHostWindow(Layout layout)
        {
            this.layout = layout;
            this.InitializeComponent();
            var application = App.Application;
            // The application instance is captured once, so the close notification goes to the
            // same instance that was told of creation.
            application?.RaiseWindowCreated(this, null);
            this.Closed += (s, e) => { application?.RaiseWindowClosed(this); };
        }

        /// <summary>
        /// property changed handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a boolean value indicating whether any slide in pane window is active
        /// </summary>
        public bool IsSlideInPaneActive
        {
            get { return (bool)this.GetValue(IsSlideInPaneActiveProperty); }
            private set { this.SetValue(isSlideInPaneActivePropertyKey, value); }
        }

        /// <summary>
        /// Gets command to close the active slide in pane
        /// </summary>
        public ICommand CloseSlideInPaneCommand
        {
            get
            {
                return RelayCommand.Create(ref this.closeSlideInPaneCommand, () =>
                {
                    // Does nothing when no pane is open, because CloseSlideInPane checks
                    // ActiveSlideInWindow first.
                    this.CloseSlideInPane();
                });
            }
        }

        /// <summary>
        /// Gets or sets SlideInWindow active
        /// </summary>
        public SlideInWindow ActiveSlideInWindow
        {
            get
            {
                return this.activeSlideInWindow;
            }

            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged, so
                // bindings refresh on each open and close.
                this.activeSlideInWindow = value;
                this.OnPropertyChanged(nameof(this.ActiveSlideInWindow));
            }
        }

        /// <summary>
        /// Initialize slide in windows based on docking containers.
        /// </summary>
        /// <param name="parentWindow">parent window</param>
        internal void InitializeSlideInWindows(Window parentWindow)
        {
            // The host is owned by and shown before sizing, because SetWindowSizeFromControl does
            // nothing until the window is loaded.
            this.Owner = parentWindow;
            this.Show();
            try
            {
                // Any exception from this first sizing attempt is swallowed, for example when the
                // parent content is not a FrameworkElement and ActualWidth is read from null; the
                // timer below retries after the window has loaded.
                this.UpdateDimensionsBasedOnMainWindow(parentWindow.Content as FrameworkElement);
            }
            catch
            {
            }

            // Each call adds a placeholder container and a slide-in window only when the layout
            // defines a pane for that edge.
            this.InitializeSlideInPane(this.dockSite.AutoHideLeftContainers, this.layout.LeftSlideInPane);
            this.InitializeSlideInPane(this.dockSite.AutoHideRightContainers, this.layout.RightSlideInPane);
            this.InitializeSlideInPane(this.dockSite.AutoHideTopContainers, this.layout.TopSlideInPane);
            this.InitializeSlideInPane(this.dockSite.AutoHideBottomContainers, this.layout.BottomSlideInPane);

            App.Application?.RaiseWindowShown(this);

            // Ticks every 500 ms; ticks before the window is loaded return early and leave the
            // timer running, and the first tick after loading resizes once more and stops it.
            var setWindowSizeDispatcher = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };
            setWindowSizeDispatcher.Tick += (s, e) =>
            {
                if (this.IsLoaded == false)
                {
                    return;
                }

                this.UpdateDimensionsBasedOnMainWindow(parentWindow.Content as FrameworkElement);
                setWindowSizeDispatcher.Stop();
                setWindowSizeDispatcher = null;

                Logger.LogCustom(CustomFlags.SlideinPaneDispatcher, () => { return "SetWindowSizeDispatcher Timer stopped"; });
            };
            setWindowSizeDispatcher.Start();
            Logger.LogCustom(CustomFlags.SlideinPaneDispatcher, () => { return "SetWindowSizeDispatcher Timer Started"; });
        }

        /// <summary>
        /// Updates the dimensions of the slide-in windows based on the main window dimensions.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        internal void UpdateDimensionsBasedOnMainWindow(FrameworkElement parentElement)
        {
            // The host is resized first, then each edge that has a slide-in window is asked to
            // update; edges without one are skipped.
            this.SetWindowSizeFromControl(parentElement);
            this.UpdateSlideInWindowDimensions(PaneSplitDirection.Left);
            this.UpdateSlideInWindowDimensions(PaneSplitDirection.Right);
            this.UpdateSlideInWindowDimensions(PaneSplitDirection.Top);
            this.UpdateSlideInWindowDimensions(PaneSplitDirection.Bottom);
        }

        /// <summary>
        /// Open slide in window based on the pane direction
        /// </summary>
        /// <param name="paneDirection">pane split direction</param>
        internal void OpenSlideInPane(PaneSplitDirection paneDirection)
        {
            // An edge with no entry leaves slideInWindow null, so the overload below only closes
            // whatever pane is open.
            this.slideInWindows.TryGetValue(paneDirection, out SlideInWindow slideInWindow);
            this.OpenSlideInPane(slideInWindow);
        }

        /// <summary>
        /// Open the specified slide in window
        /// </summary>
        /// <param name="slideInWindow">the slide in window</param>
        internal void OpenSlideInPane(SlideInWindow slideInWindow)
        {
            // Closing first keeps a single active pane; asking for the pane that is already open
            // closes it and opens it again.
            this.CloseSlideInPane();
            if (slideInWindow != null)
            {
                this.IsSlideInPaneActive = true;
                slideInWindow.OpenSlideIn();
                this.ActiveSlideInWindow = slideInWindow;
                // The focused element is recorded only when focus lies within this host; otherwise
                // null is stored, so closing later focuses the owner window.
                if (this.IsKeyboardFocusWithin)
                {
                    this.prevFocusElement = Keyboard.FocusedElement;
                }
                else
                {
                    this.prevFocusElement = null;
                }
                App.Application?.RaiseSlideInWindowOpened(this, new SlideInPaneEventArgs { ScreenName = this.layout.ActualScreen });
            }
        }

        /// <summary>
        /// Close the opened slide in window
        /// </summary>
        internal void CloseSlideInPane()
        {
            // Returns without effect when no pane is open, so OpenSlideInPane and the command can
            // call it unconditionally.
            if (this.ActiveSlideInWindow != null)
            {
                this.ActiveSlideInWindow.CloseSlideIn();
                App.Application?.RaiseSlideInWindowClosed(this, new SlideInPaneEventArgs { ScreenName = this.layout.ActualScreen });
                this.ActiveSlideInWindow = null;
                this.IsSlideInPaneActive = false;
                // A null saved element, or the host itself, sends focus to the owner window
                // instead.
                if (this.prevFocusElement == null || this.prevFocusElement is SlideInHostWindow)
                {
                    this.Owner.Focus();
                }
                else
                {
                    this.prevFocusElement.Focus();
                }

                // The dock site's auto-hide popup is closed as well; when it was already closed,
                // the workspace border update in OnSlideInPaneClosed is run directly here.
                var wasPopupOpen = this.dockSite.PrimaryDockHost.IsAutoHidePopupOpen;
                this.dockSite.PrimaryDockHost.CloseAutoHidePopup(false, false);
                if (wasPopupOpen == false)
                {
                    this.OnSlideInPaneClosed(null, null);
                }
            }
        }

        /// <summary>
        /// Activate the specified slide in window
        /// </summary>
        /// <param name="slideInPanePosition">The position of the window to activate</param>
        internal void ActivateSlideInPane(SlideInPanePosition slideInPanePosition)
        {
            // An unmatched position leaves the collection null and nothing is activated; otherwise
            // only the first tool window of the first container is activated, after checking each
            // level for emptiness and null.
            ToolWindowContainerCollection toolWindowContainerCollection = null;
            switch (slideInPanePosition)
            {
                case SlideInPanePosition.Bottom:
                    toolWindowContainerCollection = this.dockSite.AutoHideBottomContainers;
                    break;
                case SlideInPanePosition.Left:
                    toolWindowContainerCollection = this.dockSite.AutoHideLeftContainers;
                    break;
                case SlideInPanePosition.Right:
                    toolWindowContainerCollection = this.dockSite.AutoHideRightContainers;
                    break;
                case SlideInPanePosition.Top:
                    toolWindowContainerCollection = this.dockSite.AutoHideTopContainers;
                    break;
            }

            if (toolWindowContainerCollection != null && toolWindowContainerCollection.Count > 0)
            {
                var toolWindows = toolWindowContainerCollection[0]?.Windows;
                if (toolWindows != null && toolWindows.Count > 0 && toolWindows[0] != null)
                {
                    toolWindows[0].Activate();
                }
            }
        }

        /// <summary>
        /// Handle the hotkeys to navigate to next tool window.
        /// </summary>
        /// <param name="key">the key pressed</param>
        /// <returns>true if key handled, otherwise false</returns>
        internal bool HandleHotKeys(Key key)
        {
            // Each arrow key selects the opposite edge, like pulling that pane in: Right arrow
            // activates the Left edge, Up the Bottom edge. Any other key keeps None, which
            // GetToolWindow rejects, so the method returns false.
            PaneSplitDirection direction = PaneSplitDirection.None;
            switch (key)
            {
                case Key.Right:
                    direction = PaneSplitDirection.Left;
                    break;
                case Key.Left:
                    direction = PaneSplitDirection.Right;
                    break;
                case Key.Up:
                    direction = PaneSplitDirection.Bottom;
                    break;
                case Key.Down:
                    direction = PaneSplitDirection.Top;
                    break;
            }

            var toolWindow = this.GetToolWindow(direction);
            if (toolWindow != null)
            {
                toolWindow.Activate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handle the escape key. if any slide in pane is active, close the pane.
        /// </summary>
        /// <returns>true if key handled, otherwise false</returns>
        internal bool HandleEscKey()
        {
            // Same check as the Escape branch of OnPreviewKeyDown, offered for callers that route
            // keys themselves.
            if (this.ActiveSlideInWindow != null)
            {
                this.CloseSlideInPane();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the start of a three finger touch gesture to open/close slide in pane.
        /// </summary>
        /// <param name="direction">touch gesture direction</param>
        /// <returns>True if gesture handled otherwise false</returns>
        internal bool ThreeFingerGestureStarted(TouchGestureDirection direction)
        {
            // With a pane open, the gesture is accepted only when it points toward that pane's own
            // edge (a Left gesture while the Left pane is open dismisses it). With none open, it
            // targets the opposite edge (a Left gesture opens the Right pane). True means a target
            // was recorded.
            this.gestureDirection = direction;
            if (this.IsSlideInPaneActive)
            {
                this.touchSlideInWindow = this.GetSlideInToDismiss(direction);
                if (this.touchSlideInWindow == this.ActiveSlideInWindow)
                {
                    Logger.LogTrace(() => { return string.Format("Three finger gesture started: {0}", this.gestureDirection); });
                    return true;
                }

                // The gesture points at an edge other than the open pane, so no target is kept and
                // the gesture is declined.
                this.touchSlideInWindow = null;
                return false;
            }

            this.touchSlideInWindow = this.GetSlideInToOpen(direction);
            if (this.touchSlideInWindow == null || this.touchSlideInWindow == this.ActiveSlideInWindow)
            {
                return false;
            }

            Logger.LogTrace(() => { return string.Format("Three finger gesture started: {0}", this.gestureDirection); });
            return true;
        }

        /// <summary>
        /// Handles the gesture updates to open/close slide in pane based on the gesture direction.
        /// </summary>
        /// <param name="cumulativeTranslationX">accumulated gesture track along X axis</param>
        /// <param name="cumulativeTranslationY">accumulated gesture track along Y axis</param>
        internal void ThreeFingerGestureDelta(double cumulativeTranslationX, double cumulativeTranslationY)
        {
            Logger.LogTrace(() => { return string.Format("Three finger gesture {0} delta cumulative translation: ({1},{2})", this.gestureDirection, (int)cumulativeTranslationX, (int)cumulativeTranslationY); });
            if (this.touchSlideInWindow == null)
            {
                return;
            }

            // Up and Down measure Y, Left and Right measure X; None leaves 0, which never reaches
            // the threshold.
            double touchGestureTrackedDistance = 0;
            switch (this.gestureDirection)
            {
                case TouchGestureDirection.Down:
                case TouchGestureDirection.Up:
                    touchGestureTrackedDistance = cumulativeTranslationY;
                    break;
                case TouchGestureDirection.Left:
                case TouchGestureDirection.Right:
                    touchGestureTrackedDistance = cumulativeTranslationX;
                    break;
            }

            // The sign is ignored, so a translation of -70 or +70 both pass the threshold of 50.
            if (Math.Abs(touchGestureTrackedDistance) < SlideInPaneGestureThreshold)
            {
                return;
            }

            // A target different from the active pane is opened; the active pane itself is closed.
            // Clearing the target afterwards makes later deltas of the same gesture return early.
            if (this.touchSlideInWindow != this.ActiveSlideInWindow)
            {
                Logger.LogTrace(() => { return "Three finger gesture open pane"; });
                this.OpenSlideInPane(this.touchSlideInWindow);
                // Shows the workspace border while a pane is open, as OnSlideInPaneOpened does.
                this.workspaceBorder.Visibility = this.IsSlideInPaneActive ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                Logger.LogTrace(() => { return "Three finger gesture is closing pane"; });
                this.CloseSlideInPane();
            }

            this.touchSlideInWindow = null;
        }

        /// <summary>
        /// Handles the completion of 3 finger gesture to open/close slide in pane.
        /// </summary>
        internal void ThreeFingerGestureCompleted()
        {
            // Resetting both fields means a new gesture must start again before deltas have any
            // effect.
            Logger.LogTrace(() => { return string.Format("Three finger gesture {0} is completed", this.gestureDirection); });
            this.touchSlideInWindow = null;
            this.gestureDirection = TouchGestureDirection.None;
        }

        /// <summary>
        /// Gets the slide in window to open for the touch gesture direction.
        /// </summary>
        /// <param name="direction">The touch gesture direction.</param>
        /// <returns>The slide in window instance if found, otherwise null.</returns>
        private SlideInWindow GetSlideInToOpen(TouchGestureDirection direction)
        {
            // The swipe points away from the edge to open: a Right swipe pulls in the Left pane,
            // an Up swipe the Bottom pane. None maps to None, which has no entry, so null is
            // returned.
            PaneSplitDirection dockingDirection = PaneSplitDirection.None;
            switch (direction)
            {
                case TouchGestureDirection.Left:
                    dockingDirection = PaneSplitDirection.Right;
                    break;
                case TouchGestureDirection.Right:
                    dockingDirection = PaneSplitDirection.Left;
                    break;
                case TouchGestureDirection.Up:
                    dockingDirection = PaneSplitDirection.Bottom;
                    break;
                case TouchGestureDirection.Down:
                    dockingDirection = PaneSplitDirection.Top;
                    break;
            }

            this.slideInWindows.TryGetValue(dockingDirection, out SlideInWindow slideInWindow);
            return slideInWindow;
        }

        /// <summary>
        /// Gets the slide in window to dismiss for the touch gesture direction.
        /// </summary>
        /// <param name="direction">The touch gesture direction.</param>
        /// <returns>The slide in window instance if found, otherwise null.</returns>
        private SlideInWindow GetSlideInToDismiss(TouchGestureDirection direction)
        {
            // The reverse of GetSlideInToOpen: the swipe points toward the pane's own edge, so a
            // Left swipe dismisses the Left pane.
            PaneSplitDirection dockingDirection = PaneSplitDirection.None;
            switch (direction)
            {
                case TouchGestureDirection.Left:
                    dockingDirection = PaneSplitDirection.Left;
                    break;
                case TouchGestureDirection.Right:
                    dockingDirection = PaneSplitDirection.Right;
                    break;
                case TouchGestureDirection.Up:
                    dockingDirection = PaneSplitDirection.Top;
                    break;
                case TouchGestureDirection.Down:
                    dockingDirection = PaneSplitDirection.Bottom;
                    break;
            }

            this.slideInWindows.TryGetValue(dockingDirection, out SlideInWindow slideInWindow);
            return slideInWindow;
        }

        /// <summary>
        /// State changed handler. <see cref="https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.onstatechanged"/>
        /// </summary>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
        }

        /// <summary>
        /// Preview the Key down handler to close or open slide in pane.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape is marked handled only when a pane was actually closed; otherwise it keeps
            // routing.
            if (e.Key == Key.Escape)
            {
                if (this.ActiveSlideInWindow != null)
                {
                    this.CloseSlideInPane();
                    e.Handled = true;
                }
            }
            else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt | ModifierKeys.Shift))
            {
                if (this.HandleHotKeys(e.SystemKey))
                {
                    e.Handled = true;
                }
            }

            // The base handler runs for every key, whether or not it was handled here.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// A null pane skips the edge entirely. Otherwise a zero-sized container holds a
        /// placeholder tool window tagged with the pane's edge, which OnSlideInPaneOpened reads
        /// back. Dictionary.Add throws if two panes share an edge, so each pane must have its own
        /// edge.
        /// </summary>
        private void InitializeSlideInPane(ToolWindowContainerCollection containers, SlideInPane pane)
        {
            if (pane == null)
            {
                return;
            }

            var defaultToolWindow = new ToolWindow()
            {
                Background = null,
                CanClose = false,
                CanDock = false,
                CanDragTab = false,
                CanFloat = false,
                HasTitleBar = false,
                Tag = pane.Edge
            };

            containers.Add(new ToolWindowContainer()
            {
                Width = 0,
                Height = 0,
                Windows = { defaultToolWindow }
            });

            var slideInWindow = new SlideInWindow(pane, this.layout, this);
            // When the slide-in window closes itself, the host runs CloseSlideInPane so its flags,
            // focus and events are reset as well.
            slideInWindow.SlideInClosed += this.SlideInWindow_SlideInClosed;
            slideInWindow.InitializeAndShow();
            this.slideInWindows.Add(pane.Edge, slideInWindow);
        }

        /// <summary>
        /// Does nothing until the host is loaded. It then matches the parent's ActualWidth and
        /// ActualHeight and moves to the desktop position of the parent's top-left corner,
        /// assigning each property only when its value differs.
        /// </summary>
        private void SetWindowSizeFromControl(FrameworkElement parentElement)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            if (this.Width != parentElement.ActualWidth)
            {
                this.Width = parentElement.ActualWidth;
            }

            if (this.Height != parentElement.ActualHeight)
            {
                this.Height = parentElement.ActualHeight;
            }

            var screenPoint = ScreenHelper.ToDesktopPosition(parentElement, 0, 0);
            if (this.Left != screenPoint.X)
            {
                this.Left = screenPoint.X;
            }

            if (this.Top != screenPoint.Y)
            {
                this.Top = screenPoint.Y;
            }
        }

        private void UpdateSlideInWindowDimensions(PaneSplitDirection paneDirection)
        {
            this.slideInWindows.TryGetValue(paneDirection, out SlideInWindow slideInWindow);
            if (slideInWindow != null)
            {
                slideInWindow.UpdateDimensionsBasedOnMainWindow();
            }
        }

        /// <summary>
        /// Returns the first window of the first auto-hide container for the edge, or null for
        /// None, an empty collection or an empty container.
        /// </summary>
        private ToolWindow GetToolWindow(PaneSplitDirection edge)
        {
            ToolWindowContainerCollection autoHideContainers;
            switch (edge)
            {
                case PaneSplitDirection.Left:
                    autoHideContainers = this.dockSite.AutoHideLeftContainers;
                    break;
                case PaneSplitDirection.Right:
                    autoHideContainers = this.dockSite.AutoHideRightContainers;
                    break;
                case PaneSplitDirection.Top:
                    autoHideContainers = this.dockSite.AutoHideTopContainers;
                    break;
                case PaneSplitDirection.Bottom:
                    autoHideContainers = this.dockSite.AutoHideBottomContainers;
                    break;
                default:
                    return null;
            }

            if (autoHideContainers.IsEmpty() || autoHideContainers[0].Windows.IsEmpty())
            {
                return null;
            }

            return (ToolWindow)autoHideContainers[0].Windows[0];
        }

        /// <summary>
        /// Occurs when the slide in pane opened.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnSlideInPaneOpened(object sender, DockingWindowEventArgs e)
        {
            // Expects the window's Tag to hold a PaneSplitDirection, as set on the placeholders in
            // InitializeSlideInPane; the border is then shown only if a pane actually became
            // active.
            this.OpenSlideInPane((PaneSplitDirection)e.Window.Tag);
            this.workspaceBorder.Visibility = this.IsSlideInPaneActive ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Occurs when the slide-in pane closed.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnSlideInPaneClosed(object sender, DockingWindowEventArgs e)
        {
            // Hides the workspace border once no pane is active; CloseSlideInPane also calls this
            // directly when the popup was already closed.
            this.workspaceBorder.Visibility = this.IsSlideInPaneActive ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SlideInWindow_SlideInClosed(object sender, EventArgs e)
        {
            // Routes the slide-in window's own close through the host so ActiveSlideInWindow,
            // IsSlideInPaneActive and focus are reset together.
            this.CloseSlideInPane();
        }

        /// <summary>
        /// <see cref="INotifyPropertyChanged.PropertyChanged"/>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing is invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void AutoHideTabStrip_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops it from routing further, so right-button-up
            // on the auto-hide tab strip reaches no other handler.
            e.Handled = true;
        }
    }
}
