/*
 * Tracks every layout window in one case-insensitive map from layout ID to a record of its layout,
 * navigation model, window and screen. It answers lookups by ID, screen name, window name or root
 * layout. GenerateLayoutId reserves an ID by storing a null placeholder, which a create call later
 * overwrites with the real record, and lookups skip such placeholders. Top-level windows are built
 * either on the UI thread or, by default, each on its own STA thread with its own dispatcher loop,
 * chosen by an app setting. Closing a window removes its entry, and emptying the map shuts the
 * application down.
 */
namespace ElleLix.Visualization.Client.Application
{
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using ActiproSoftware.Windows.Themes;

using ElleLix.Diagnostics;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Application.View;
using ElleLix.Visualization.Client.Common;
using ElleLix.Client.Navigation;

#pragma warning disable 1591

#endregion

internal sealed class WindowManager : IWindowManager
{
    #region Data Members

    private readonly View.App app;
    /// <summary>
    /// Keys compare ignoring case under the current culture, so "LayoutId1" and "layoutid1" are the
    /// same entry. A null value is an ID reserved by GenerateLayoutId whose window is not
    /// registered yet, which is why every scan of the values checks for null.
    /// </summary>
    private readonly ConcurrentDictionary<string, LayoutInfo> layouts = 
        new ConcurrentDictionary<string, LayoutInfo>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Serializes AcfWindow construction across the display threads started by
    /// CreateWindowForLayoutInMultiThread; the initialization that follows construction runs
    /// outside the lock.
    /// </summary>
    private readonly object lockObject = new object();

    #endregion

    #region Constructors and Destructors

    public WindowManager(View.App app)
    {
        this.app = app;
    }

    #endregion

    #region Public Properties

    public IEnumerable<Layout.Model.Layout> TopLayouts
    {
        // Skips reserved placeholders and popups, so only entries from InitializeLayout or
        // UpdateLayoutAndWindow appear.
        get { return this.layouts.Values.Where(l => l != null && !l.IsPopup).Select(l => l.Layout); }
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Gets the layout by using the specified layout ID.
    /// </summary>
    /// <param name="layoutId">
    /// The layout ID.
    /// </param>
    /// <returns>
    /// The layout.
    /// </returns>
    public Layout.Model.Layout GetLayout(string layoutId)
    {
        LayoutInfo layoutInfo;
        // A reserved ID whose window is not registered yet yields null, just like an unknown ID. A
        // null layoutId makes TryGetValue throw ArgumentNullException.
        if (this.layouts.TryGetValue(layoutId, out layoutInfo))
            return (layoutInfo == null) ? null : layoutInfo.Layout;

        return null;
    }

    /// <summary>
    /// Gets the source layout by using the specified source.
    /// </summary>
    /// <param name="source">
    /// The source.
    /// </param>
    /// <returns>
    /// The source layout.
    /// </returns>
    public Layout.Model.Layout GetSourceLayout(FrameworkElement source)
    {
        if (source == null)
            return null;

        return source.Invoke(
            delegate
            {
                // The result is the layout of an ancestor LayoutRuntimeView whose model is a
                // TopLevelPane; an element outside such a view gives null.
                var top = source.FindVisualAncestor<Layout.View.LayoutRuntimeView>(v => v.Model is Layout.Model.TopLevelPane);

                if (top == null)
                    return null;

                return ((Layout.Model.LayoutBase)top.Model).Layout;

            });
    }

    /// <summary>
    /// Gets the layout id.
    /// </summary>
    /// <param name="screenName">
    /// Name of the screen.
    /// </param>
    /// <returns>
    /// The layout id.
    /// </returns>
    public string GetLayoutID(string screenName)
    {
        // Popups carry no screen and are never matched here. The result is the alias of the first
        // matching layout, which InitializeLayout sets to the layout ID. An unmatched name gives
        // an empty string rather than null.
        var layoutinfo = this.layouts.Values.FirstOrDefault(
            p => p != null && p.Screen != null
                && string.Equals(p.Screen.Name, screenName, StringComparison.CurrentCultureIgnoreCase));

        if (layoutinfo == null)
            return string.Empty;

        return layoutinfo.Layout.Alias;
    }

    /// <summary>
    /// Finds the window by using the specified name.
    /// </summary>
    /// <param name="name">
    /// The name of the window.
    /// </param>
    /// <returns>
    /// The window.
    /// </returns>
    public Window FindWindow(string name)
    {
        // Popups are excluded, so only a top-level window whose layout has this name is returned,
        // or null.
        LayoutInfo layoutInfo = this.layouts.Values.FirstOrDefault(
            l => l != null && string.Equals(l.Layout.Name, name, StringComparison.CurrentCultureIgnoreCase) && !l.IsPopup);
        return layoutInfo?.Window;
    }

    /// <summary>
    /// Return the top window for the specified layout
    /// </summary>
    /// <param name="layout">
    /// The layout.
    /// </param>
    /// <returns>
    /// The AcfWindow.
    /// </returns>
    public AcfWindow GetTopWindow(Layout.Model.Layout layout)
    {
        // Matches on RootLayout, so any layout resolves to the window registered for its root
        // layout.
        LayoutInfo layoutInfo = this.layouts.Values.FirstOrDefault(l => l != null && l.Layout == layout.RootLayout);
        return layoutInfo?.Window;
    }

    /// <summary>
    /// Gets the window by screen name.
    /// </summary>
    /// <param name="screenName">
    /// Name of the screen.
    /// </param>
    /// <returns>
    /// Window.
    /// </returns>
    public Window GetWindowByScreenName(string screenName)
    {
        LayoutInfo layoutInfo = this.layouts.Values.FirstOrDefault(
            l => l != null && l.Screen != null
            && string.Equals(l.Screen.Name, screenName, StringComparison.CurrentCultureIgnoreCase));
        return layoutInfo?.Window;
    }

    /// <summary>
    /// Creates the window for layout.
    /// </summary>
    /// <param name="layout">
    /// The layout.
    /// </param>
    /// <param name="screen">
    /// The screen.
    /// </param>
    /// <param name="layoutId">
    /// The layout id.
    /// </param>
    /// <returns>
    /// The ElleLix.Visualization.Client.Application.View.AcfWindow.
    /// </returns>
    public AcfWindow CreateWindowForLayout(Layout.Model.Layout layout, NavigationModel navigationModel, Screen screen, string layoutId)
    {
        // A missing or unparseable setting selects the multi-threaded path.
        if (ReadLayoutMultiThreadingModeEnabledConfiguration())
        {
            return this.CreateWindowForLayoutInMultiThread(layout, navigationModel, screen, layoutId);
        }
        else
        {
            return this.CreateWindowForLayoutInUIThread(layout, navigationModel, screen, layoutId);
        }
    }

    /// <summary>
    /// Creates the window for layout in ui thread.
    /// </summary>
    /// <param name="layout">
    /// The layout.
    /// </param>
    /// <param name="screen">
    /// The screen.
    /// </param>
    /// <param name="layoutId">
    /// The layout id.
    /// </param>
    /// <returns>
    /// The ElleLix.Visualization.Client.Application.View.AcfWindow.
    /// </returns>
    public AcfWindow CreateWindowForLayoutInUIThread(Layout.Model.Layout layout, NavigationModel navigationModel, Screen screen, string layoutId)
    {
        AcfWindow window = null;
        // Dispatcher.Invoke runs the delegate synchronously, so window is assigned before it is
        // returned. If the dispatcher is null, the delegate never runs and null is returned.
        System.Windows.Application.Current.Dispatcher?.Invoke(
            delegate
            {
                window = new AcfWindow(this.app, layout, screen.Monitor) { Tag = layoutId, Icon = this.app.Icon };
                this.InitializeLayout(layout, navigationModel, screen, layoutId, window);
            });
        return window;
    }

    /// <summary>
    /// Creates the window for layout in multi thread.
    /// </summary>
    /// <param name="layout">
    /// The layout.
    /// </param>
    /// <param name="screen">
    /// The screen.
    /// </param>
    /// <param name="layoutId">
    /// The layout id.
    /// </param>
    /// <returns>
    /// The ElleLix.Visualization.Client.Application.View.AcfWindow.
    /// </returns>
    public AcfWindow CreateWindowForLayoutInMultiThread(Layout.Model.Layout layout, NavigationModel navigationModel, Screen screen, string layoutId)
    {
        // The calling thread blocks on this event until the new thread has built and registered
        // the window, so window is assigned before it is returned.
        using (AutoResetEvent wait = new AutoResetEvent(false))
        {
            AcfWindow window = null;
            Thread displayLayoutThread = new Thread(
                delegate ()
                {
                    lock (this.lockObject)
                    {
                        window = new AcfWindow(this.app, layout, screen.Monitor) { Tag = layoutId, Icon = this.app.Icon };
                    }
                    this.InitializeLayout(layout, navigationModel, screen, layoutId, window);
                    // Signals only after InitializeLayout has stored the record, so the caller's
                    // lookups already see this window.
                    wait.Set();

                    // Runs this thread's message loop so the window created here stays responsive.
                    // The loop returns only when the dispatcher is shut down, which OnWindowClosed
                    // requests. The window belongs to this thread, so other threads reach it
                    // through window.Dispatcher, as CloseLayout does.
                    Dispatcher.Run();
                });

            // WPF windows require a single-threaded apartment thread.
            displayLayoutThread.SetApartmentState(ApartmentState.STA);
            displayLayoutThread.Start();
            wait.WaitOne();

            return window;
        }
    }

    /// <summary>
    ///     This method will flag the multi-threading (background) mode of the visualization layout as its default mode.
    /// </summary>
    private static bool ReadLayoutMultiThreadingModeEnabledConfiguration()
    {
        // Example: "False" or " false " parses to false. "0" or "no" raise FormatException, which
        // is logged and treated like a missing key, giving true.
        var layoutMultiThreadingModeEnabled = ConfigurationManager.AppSettings["LayoutMultiThreadingModeEnabled"];
        if (layoutMultiThreadingModeEnabled != null)
        {
            try
            {
                return bool.Parse(layoutMultiThreadingModeEnabled);
            }
            catch (FormatException fe)
            {
                Logger.LogWarning(() => "An error occurred while reading the app setting from the configuration for " +
                                        "the key 'LayoutMultiThreadingModeEnabled'. {0}", fe);
            }
        }

        return true;
    }

    private void InitializeLayout(Layout.Model.Layout layout, NavigationModel navigationModel, 
        Screen screen, string layoutId, AcfWindow window)
    {
        System.Delegate suppressThemeChangedHook = ElleLix.Visualization.Client.Common.NativeMethods.AddSuppressThemeChangedHook();
        // Closed removes the entry and may shut down the window thread's dispatcher. StateChanged
        // forwards maximize, minimize and normal transitions to the app.
        window.Closed += this.OnWindowClosed;
        window.StateChanged += this.OnWindowStateChanged;

        layout.Alias = layoutId;
        layout.ActualScreen = screen.Name;

        // Overwrites the null placeholder reserved for this ID, or adds the entry if none was
        // reserved. The hook delegate is stored in the record along with it.
        layouts[layoutId] = new LayoutInfo(layout, navigationModel, window, screen, suppressThemeChangedHook);

        // In multi-threaded mode this runs on the window's own display thread.
        View.App.ThreadMainWindow = window;
    }

    public void UpdateLayoutAndWindow(Layout.Model.Layout layout, NavigationModel navigationModel, string layoutId)
    {
        if (this.layouts != null)
        {
            if (this.layouts.ContainsKey(layoutId))
            {
                // Keeps the existing window and screen but builds a fresh record with a new
                // theme-changed hook. IsPopup is not copied and defaults to false, and the window
                // keeps the event handlers attached at creation. An unknown ID is ignored.
                LayoutInfo layoutInfo = this.layouts[layoutId];
                System.Delegate suppressThemeChangedHook = ElleLix.Visualization.Client.Common.NativeMethods.AddSuppressThemeChangedHook();
                this.layouts[layoutId] = new LayoutInfo(layout, navigationModel, layoutInfo.Window, layoutInfo.Screen, suppressThemeChangedHook);
            }
        }
    }

    /// <summary>
    /// Creates a window for popup layout.
    /// </summary>
    /// <param name="parameters">
    /// The parameters.
    /// </param>
    /// <param name="owner">The owner.</param>
    /// <param name="layout">
    /// The layout.
    /// </param>
    /// <returns>
    /// The popup AcfWindow.
    /// </returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Usage",
        "CA1806:DoNotIgnoreMethodResults",
        MessageId = "ElleLix.Visualization.Client.Application.NativeMethods.SetWindowLong(System.IntPtr,System.Int32,System.Int32)",
        Justification = "Don't care about result")]
    public AcfWindow CreatePopupWindow(ShowPopupContentParameters parameters, Window owner, Layout.Model.Layout layout, NavigationModel navModel)
    {
        // An empty argument makes GenerateLayoutId reserve the next free LayoutIdN with a null
        // placeholder, which is overwritten at the end of this method.
        var layoutID = this.GenerateLayoutId(string.Empty);
        // The popup opens on the owner's monitor, or on the primary monitor when the owner's
        // cannot be determined.
        var monitor = MonitorInfo.GetMonitor(owner) ?? MonitorInfo.PrimaryMonitor;
        // Location is applied as given to Left, Top, Width and Height, and the window is built on
        // the calling thread.
        var window = new AcfWindow(this.app, layout, monitor) { Tag = layoutID, Owner = owner, Left = parameters.Location.X, Top = parameters.Location.Y, Width = parameters.Location.Width, Height = parameters.Location.Height };
        var chrome = WindowChrome.GetChrome(window);
        chrome.HasMaximizeButton = false;
        chrome.HasMinimizeButton = false;

        window.WindowStyle = WindowStyle.None;

        layout.Alias = layoutID;

        // Escape closes the popup through the normal Close path, so the Closing and Closed
        // handlers below still run.
        window.InputBindings.Add(new KeyBinding(new RelayCommand(window.Close), Key.Escape, ModifierKeys.None));

        // The HWND exists only once SourceInitialized fires, so the message hook and the
        // system-menu change must wait for this event.
        window.SourceInitialized += (s, e) =>
        {
            var winInterop = new WindowInteropHelper((Window)s);
            HwndSource
                .FromHwnd(winInterop.Handle)
                .AddHook(WndProc);

            // A title bar without a close button hides the chrome's close button and greys out the
            // Close command in the system menu; Escape still closes the popup.
            if (!parameters.HasCloseButton && parameters.HasTitleBar)
            {
                chrome.HasCloseButton = false;
                var hSysMenu = NativeMethods.GetSystemMenu(winInterop.Handle, false);
                NativeMethods.EnableMenuItem(hSysMenu, NativeMethods.SC_CLOSE, NativeMethods.MF_BYCOMMAND | NativeMethods.MF_GRAYED);
            }
        };

        // Closing reactivates the parent before the popup goes away; Closed removes the entry.
        window.Closing += this.OnWindowClosing;
        window.Closed += this.OnWindowClosed;
        // Popups get no screen and no theme hook. They are flagged so that TopLayouts and
        // FindWindow skip them and OnWindowClosed shuts down no dispatcher for them.
        this.layouts[layoutID] = new LayoutInfo(layout, navModel, window, null, null) { IsPopup = true };

        return window;
    }

    /// <summary>
    /// Handles certain win32 events, WM_GETMINMAXINFO prevents the use of Window MinHeight and MinWidth properties
    /// </summary>
    /// <param name="hwnd">
    /// The hwnd.
    /// </param>
    /// <param name="msg">
    /// The msg.
    /// </param>
    /// <param name="wParam">
    /// The w Param.
    /// </param>
    /// <param name="lParam">
    /// The l Param.
    /// </param>
    /// <param name="handled">
    /// The handled.
    /// </param>
    /// warns WPF that this window wants to use the specified width and height as its minimum
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Conventional WndProc names")]
    private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // WM_GETMINMAXINFO lets the window lower the system's minimum tracking size. Any minimum
        // larger than the popup minimum is reduced to it, so a popup can be dragged down to that
        // size. Example: with a configured minimum width of 100, a system value of 136 becomes
        // 100, while 80 is left alone.
        if (msg == NativeMethods.WM_GETMINMAXINFO)
        {
            var mmi = (NativeMethods.MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.MINMAXINFO));

            if (mmi.ptMinTrackSize.X > Convert.ToInt32(CommonHelper.PopupWindowMinWidth))
            {
                mmi.ptMinTrackSize.X = Convert.ToInt32(CommonHelper.PopupWindowMinWidth);
            }

            if (mmi.ptMinTrackSize.Y > Convert.ToInt32(CommonHelper.PopupWindowMinHeight))
            {
                mmi.ptMinTrackSize.Y = Convert.ToInt32(CommonHelper.PopupWindowMinHeight);
            }

            // Writes the edited structure back into the buffer the OS passed in. handled stays
            // false, so WPF still processes the message.
            System.Runtime.InteropServices.Marshal.StructureToPtr(mmi, lParam, true);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// Generates the layout id for specific content type.
    /// </summary>
    /// <param name="layoutId">
    /// The layout id.
    /// </param>
    /// <returns>
    /// The layout ids.
    /// </returns>
    public string GenerateLayoutId(string layoutId)
    {
        // An explicit ID is reserved atomically with TryAdd. If any entry already holds it,
        // placeholder included and ignoring case, ShowContentException is thrown.
        if (!string.IsNullOrEmpty(layoutId))
        {
            if (!this.layouts.TryAdd(layoutId, null))
                throw new ShowContentException(ShowContentFailReason.LayoutIdAlreadyInUse);
        }
        else
        {
            // Probes LayoutId1, LayoutId2 and so on, and keeps the first one TryAdd accepts.
            // Example: with LayoutId1 and LayoutId3 taken, LayoutId2 is reserved. Because TryAdd
            // checks and reserves in one step, two threads cannot get the same ID.
            var instanceId = 1;
            while (!this.layouts.TryAdd("LayoutId" + instanceId, null))
            {
                instanceId = instanceId + 1;
            }

            layoutId = "LayoutId" + instanceId;
        }

        return layoutId;
    }

    /// <summary>
    /// Closes the layout.
    /// </summary>
    /// <param name="layoutId">
    /// The layout id.
    /// </param>
    public void CloseLayout(string layoutId)
    {
        LayoutInfo layoutInfo;
        if (this.layouts.TryGetValue(layoutId, out layoutInfo))
        {
            if (layoutInfo != null)
            {
                // The window may live on its own display thread, so the close is marshalled to its
                // dispatcher and waited for, setting AllowCloseInKioskMode before Close. A
                // reserved placeholder or an unknown ID does nothing.
                layoutInfo.Window.Dispatcher.Invoke(
                    delegate
                    {
                        layoutInfo.Window.AllowCloseInKioskMode = true;
                        layoutInfo.Window.Close();
                    });
            }
        }
    }

    #endregion

    #region Methods

    internal static Size GetDesiredSize(Layout.Model.Layout layout)
    {
        // Example: an 800x600 layout with a title bar grows by TitlebarHeight in height, then by
        // Border once in each dimension.
        Size size = new Size(layout.Width, layout.Height);
        if (layout.HasTitleBar)
            size.Height += Screen.TitlebarHeight;

        // Take into account window border.
        size.Width += Screen.Border;
        size.Height += Screen.Border;

        return size;
    }

    internal static Rect GetRestoredBounds(Size size, MonitorInfo monitor, LayoutRelativePosition relativePosition, Point customPosition)
    {
        // Clamps the size to the monitor work area first, so the offsets below are never negative.
        // Example: a 2000x600 window on a 1920x1040 work area becomes 1920x600.
        if (size.Width > monitor.WorkArea.Width)
            size.Width = monitor.WorkArea.Width;

        if (size.Height > monitor.WorkArea.Height)
            size.Height = monitor.WorkArea.Height;

        Point point = new Point(customPosition.X, customPosition.Y);
        // Positions are measured from the work area's top-left. Example: for a work area at (0,0)
        // sized 1920x1040 and a size of 800x600, Center gives (560, 220) and BottomRight gives
        // (1120, 440).
        switch (relativePosition)
        {
            case LayoutRelativePosition.TopLeft:
                point = monitor.WorkArea.TopLeft;
                break;
            case LayoutRelativePosition.Top:
                point = monitor.WorkArea.TopLeft + new Vector(((monitor.WorkArea.Width - size.Width) / 2), 0);
                break;
            case LayoutRelativePosition.TopRight:
                point = monitor.WorkArea.TopLeft + new Vector((monitor.WorkArea.Width - size.Width), 0);
                break;
            case LayoutRelativePosition.Left:
                point = monitor.WorkArea.TopLeft + new Vector(0, ((monitor.WorkArea.Height - size.Height) / 2));
                break;
            case LayoutRelativePosition.Center:
                point = monitor.WorkArea.TopLeft + new Vector(((monitor.WorkArea.Width - size.Width) / 2), ((monitor.WorkArea.Height - size.Height) / 2));
                break;
            case LayoutRelativePosition.Right:
                point = monitor.WorkArea.TopLeft + new Vector((monitor.WorkArea.Width - size.Width), ((monitor.WorkArea.Height - size.Height) / 2));
                break;
            case LayoutRelativePosition.BottomRight:
                point = monitor.WorkArea.TopLeft + new Vector((monitor.WorkArea.Width - size.Width), (monitor.WorkArea.Height - size.Height));
                break;
            case LayoutRelativePosition.Bottom:
                point = monitor.WorkArea.TopLeft + new Vector(((monitor.WorkArea.Width - size.Width) / 2), (monitor.WorkArea.Height - size.Height));
                break;
            case LayoutRelativePosition.BottomLeft:
                point = monitor.WorkArea.TopLeft + new Vector(0, (monitor.WorkArea.Height - size.Height));
                break;
            case LayoutRelativePosition.Custom:
                // A custom point is taken as relative to the work area. Outside its width or
                // height it falls back to the top-left corner; otherwise it is shifted by the work
                // area origin. Example: a work area at left 1920, top 0 turns the point (100, 50)
                // into (2020, 50).
                if (
                    point.X < 0
                    || point.X >= monitor.WorkArea.Width
                    || point.Y < 0
                    || point.Y >= monitor.WorkArea.Height)
                {
                    point = monitor.WorkArea.TopLeft;
                }
                else
                {
                    point.Offset(monitor.WorkArea.Left, monitor.WorkArea.Top);
                }
                break;
        }

        return new Rect(point, size);
    }

    private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        var window = (AcfWindow)sender;
        // PopUpParent wins over Owner; the parent is activated before the popup disappears.
        var parent = window.PopUpParent ?? window.Owner;

        if (parent != null &&
            !parent.IsActive)
            parent.Activate();
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        var window = (AcfWindow)sender;
        // The Tag holds the layout ID assigned at creation, so it is the key of this window's
        // entry.
        var layoutInfo = this.layouts[(string)window.Tag];

        // The setting is read again here rather than stored per window.
        var multiThreadedMode = ReadLayoutMultiThreadingModeEnabledConfiguration();
        if (!layoutInfo.IsPopup)
        {
            // shutdown nonmain-thread dispatcher when window closed
            if (multiThreadedMode)
            {
                // Ends Dispatcher.Run on the window's display thread so that thread can exit;
                // popups are skipped because they were built on their creator's thread.
                window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            }
        }

        LayoutInfo info;
        this.layouts.TryRemove((string)window.Tag, out info);

        // Reserved placeholders count toward Count, so the application closes only once no window
        // and no reserved ID remain. The close is queued on the main dispatcher rather than run on
        // this possibly different thread.
        if (this.layouts.Count == 0)
        {
            this.app.RaiseLastWindowClosed();
            this.app.Definition.MainDispatcher.InvokeAsync(() => this.app.CloseApplication());
        }
    }

    private void OnWindowStateChanged(object sender, EventArgs e)
    {
        // Senders that are not an AcfWindow are ignored.
        AcfWindow window = sender as AcfWindow;
        if (window != null)
        {
            // Window is Maximized from a state other than Normal
            if (window.WindowState == WindowState.Maximized && window.PreviousWindowState != WindowState.Normal)
            {
                this.app.RaiseMaximize();
            }

            // Window is Minimized
            if (window.WindowState == WindowState.Minimized)
                this.app.RaiseMinimized();
            
            // Window is Normal from a state other than Maximized
            if (window.WindowState == WindowState.Normal && window.PreviousWindowState != WindowState.Maximized)
            {
                this.app.RaiseWindowNormal();
            }
        }
    }

    #endregion
        
    /// <summary>
    /// Record for one layout ID, fixed at construction except IsPopup, which only CreatePopupWindow
    /// sets. Holding the theme-changed hook here keeps it reachable while the entry exists.
    /// </summary>
    private sealed class LayoutInfo
    {
        public LayoutInfo(Layout.Model.Layout layout, NavigationModel navigationModel, AcfWindow window, Screen screen, 
            System.Delegate suppressThemeChangedHook)
        {
            this.Layout = layout;
            this.Window = window;
            this.Screen = screen;
            this.NavigationModel = navigationModel;
            this.suppressThemeChangedHook = suppressThemeChangedHook;
        }

        public Layout.Model.Layout Layout { get; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Will be used later")]
        public NavigationModel NavigationModel { get; }

        public AcfWindow Window { get; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Will be used later")]
        public Screen Screen { get; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Prevents window hook from being GC'd (HwndWrapper holds a WeakReference)")]
        private readonly System.Delegate suppressThemeChangedHook;

        public bool IsPopup { get; set; }
    }
}
}
