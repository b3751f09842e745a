namespace ElleLix.Visualization.Client.Application.View
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Interop;
  using ActiproSoftware.Windows.Themes;
  using ElleLix.Diagnostics;
  using ElleLix.Visualization.Client.Application.ViewModel;
  using ElleLix.Visualization.Client.Application.Model;
  using ElleLix.Visualization.Client.Common;
  using ElleLix.Visualization.Layout.Model;
  using ElleLix.Visualization.Layout.ViewModel;

  /// <summary>
  /// Window for Acf layouts.
  /// </summary>
  public partial class AcfWindow : AcfWindowBase
  {
    /// <summary>
    /// The DP for the Title bar warning property
    /// </summary>
    public static readonly DependencyProperty TitleBarWarningProperty = DependencyProperty.Register(
      "TitleBarWarning",
      typeof( bool ),
      typeof( AcfWindow ),
      new FrameworkPropertyMetadata( false ) );

    /// <summary>
    /// The DP key for the has title bar property
    /// </summary>
    [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Static read-only fields are not constants" )]
    private static readonly DependencyPropertyKey hasTitleBarPropertyKey = DependencyProperty.RegisterReadOnly(
      "HasTitleBar",
      typeof( bool ),
      typeof( AcfWindow ),
      new FrameworkPropertyMetadata( true ) );

    /// <summary>
    /// The DP key for the in full screen property
    /// </summary>
    [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Static read-only fields are not constants" )]
    private static readonly DependencyPropertyKey isInFullScreenPropertyKey = DependencyProperty.RegisterReadOnly(
      "IsInFullScreen",
      typeof( bool ),
      typeof( AcfWindow ),
      new FrameworkPropertyMetadata( false ) );

    /// <summary>
    /// The DP for the has title bar property
    /// </summary>
    public static readonly DependencyProperty HasTitleBarProperty = hasTitleBarPropertyKey.DependencyProperty;

    /// <summary>
    /// The DP for the in full screen property
    /// </summary>
    public static readonly DependencyProperty IsInFullScreenProperty = isInFullScreenPropertyKey.DependencyProperty;

    /// <summary>
    /// These are the Win32 WM_INITMENUPOPUP message and the SC_MOVE system command.
    /// </summary>
    private const int WmInitMenuPopup = 0x0117;

    private const int ScMove = 0xF010;

    private readonly MonitorInfo monitor;

    private App app;

    /// <summary>
    /// This ensures RaiseWindowCreated fires only once per window, even if App is assigned again.
    /// </summary>
    private bool windowCreatedFired = false;

    private bool isScrunchGesture;

    private IntPtr handle;

    private WindowChrome chrome;

    private WindowState exitFullScreenState;

    private Rect exitFullScreenPosition;

    private Window popUpParent;

    /// <summary>
    /// Initializes static members of the <see cref="AcfWindow" /> class.
    /// </summary>
    [SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "WPF" )]
    static AcfWindow()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
        typeof( AcfWindow ),
        new FrameworkPropertyMetadata( typeof( AcfWindow ) ) );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AcfWindow"/> class.
    /// </summary>
    /// <param name="app">The app.</param>
    /// <param name="layout">The layout.</param>
    /// <param name="monitor">The monitor.</param>
    public AcfWindow( App app, Layout layout, MonitorInfo monitor )
    {
      // App has to be set before the view model is built, which reads App.LocalGalaxyName. Its
      // setter also raises WindowCreated.
      this.App = app;
      this.DataContext = new AcfWindowViewModel( layout, View.App.EventAggregator, this.App.LocalGalaxyName );

      this.monitor = monitor;

      this.InitializeComponent();

      this.Loaded += ( _, __ ) => this.App.RaiseWindowShown( this );
      this.Closed += ( _, __ ) => this.App.RaiseWindowClosed( this );

      this.InitializeWindow();
    }

    /// <summary>
    /// Gets or sets the app.
    /// </summary>
    public App App
    {
      get
      {
        return this.app;
      }

      internal set
      {
        this.app = value;
        if (!this.windowCreatedFired && this.app != null)
        {
          this.App.RaiseWindowCreated(this, null);
          this.windowCreatedFired = true;
        }
      }
    }

    /// <summary>
    /// Gets the title bar warning.
    /// </summary>
    public bool TitleBarWarning
    {
      get
      {
        return (bool)this.GetValue( AcfWindow.TitleBarWarningProperty );
      }

      set
      {
        this.SetValue( AcfWindow.TitleBarWarningProperty, value );
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="AcfWindow" /> has title bar.
    /// </summary>
    public bool HasTitleBar
    {
      get
      {
        return (bool)this.GetValue( AcfWindow.HasTitleBarProperty );
      }

      private set
      {
        this.SetValue( AcfWindow.hasTitleBarPropertyKey, value );
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="AcfWindow" /> is in full screen.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is in full screen; otherwise, <c>false</c>.
    /// </value>
    public bool IsInFullScreen
    {
      get
      {
        return (bool)this.GetValue( IsInFullScreenProperty );
      }

      private set
      {
        this.SetValue( AcfWindow.isInFullScreenPropertyKey, value );
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is scrunch gesture being made
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is scrunch gesture; otherwise, <c>false</c>.
    /// </value>
    [Browsable( false )]
    public bool IsScrunchGesture
    {
      get
      {
        return this.isScrunchGesture;
      }

      set
      {
        this.isScrunchGesture = value;
        this.scrunchPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Gets the root framework element.
    /// </summary>
    /// <value>
    /// The root framework element.
    /// </value>
    public FrameworkElement RootFrameworkElement
    {
      get
      {
        return this.RootElement;
      }
    }

    [Browsable( false )]
    internal string LayoutName
    {
      get
      {
        return this.Layout.Name;
      }
    }

    [Browsable( false )]
    internal bool IsLayoutInKioskMode
    {
      get
      {
        return this.Layout.KioskMode;
      }
    }

    internal Window PopUpParent
    {
      get
      {
        return popUpParent;
      }
      set
      {
        popUpParent = value;
      }
    }

    /// <summary>
    /// OnStateChanged updates this after every change, so it can detect a restore from Minimized.
    /// </summary>
    internal WindowState PreviousWindowState { get; private set; }

    internal bool AllowCloseInKioskMode { get; set; }

    private Layout Layout
    {
      get
      {
        // DataContext must stay an AcfWindowViewModel, or every Layout access throws.
        return ( (AcfWindowViewModel)this.DataContext ).Layout;
      }
    }

    private bool IsMaximizedNoResize
    {
      get
      {
        // A maximized layout that cannot resize is sized to the work area, not set to
        // WindowState.Maximized. This flag blocks moving and tracks work-area changes.
        return this.Layout.InitialState == LayoutState.Maximized && this.Layout.CanResize == false;
      }
    }

    /// <summary>
    /// Replaces the layout shown in this window.
    /// </summary>
    /// <param name="layout">The new layout.</param>
    internal void ReloadLayout( Layout layout )
    {
      try
      {
        AcfWindowViewModel viewModel = this.DataContext as AcfWindowViewModel;
        Layout oldLayout = viewModel.Layout;
        viewModel.Layout = layout;

        // The old slide-in host is detached and closed before InitializeWindow builds one for the
        // new layout.
        if ( oldLayout.HasSlideInPane && this.SlideInHostWindow != null )
        {
          this.SlideInHostWindow.Owner = null;
          this.SlideInHostWindow.Close();
          this.SlideInHostWindow = null;
        }

        this.InitializeWindow();

        if ( this.Layout.KioskMode )
        {
          this.Layout.InitialState = LayoutState.FullScreen;
          // A window already in full screen (an earlier kiosk layout, or F11) stays there.
          if ( !this.IsInFullScreen )
          {
            this.ToggleFullScreen();
          }
        }
        else if ( oldLayout.KioskMode )
        {
          this.WindowStyle = WindowStyle.SingleBorderWindow;
          this.ToggleFullScreen();
        }

        if ( this.Layout.HasSlideInPane )
        {
          this.ReloadSlideInWindows();
        }

        // The old layout is disposed only after the window has switched to the new one.
        oldLayout?.Dispose();
      }
      catch ( Exception ex )
      {
        // Failures are only logged, and the window keeps whatever state it had reached.
        Logger.LogWarning( () => ex.ToString() );
      }
    }

    /// <summary>
    /// Restores the window if it is minimized.
    /// </summary>
    public void RestoreIfMinimized()
    {
      if ( this.WindowState == WindowState.Minimized )
      {
        // Restore window. The SC_RESTORE constant is not publicly exported by Microsoft/WPF
        NativeMethods.SendMessage( this.handle, NativeMethods.WM_SYSCOMMAND, (IntPtr)NativeMethods.SC_RESTORE, IntPtr.Zero );
      }
    }

    /// <summary>
    /// Initial api to receive three finger gestures for an Acf window.
    /// Here we pass the information along to window slide in host window handler.
    /// </summary>
    /// <param name="direction">The direction of the three finger gesture.</param>
    /// <returns>Return true if the touch gestures were processed else return false.</returns>
    internal bool ThreeFingerGestureStarted( TouchGestureDirection direction )
    {
      // Without a slide-in host the gesture is reported as not processed.
      return this.SlideInHostWindow?.ThreeFingerGestureStarted( direction ) == true;
    }

    /// <summary>
    /// Handler for three finger gesture movements.
    /// </summary>
    /// <param name="cumulativeTranslationX">The cumulative x of a three finger gesture.</param>
    /// <param name="cumulativeTranslationY">The cumulative y of a three finger gesture.</param>
    internal void ThreeFingerGestureDelta( double cumulativeTranslationX, double cumulativeTranslationY )
    {
      if ( this.SlideInHostWindow != null )
      {
        this.SlideInHostWindow.ThreeFingerGestureDelta( cumulativeTranslationX, cumulativeTranslationY );
      }
    }

    /// <summary>
    /// Handler when the three finger gesture completes
    /// </summary>
    internal void ThreeFingerGestureCompleted()
    {
      if ( this.SlideInHostWindow != null )
      {
        this.SlideInHostWindow.ThreeFingerGestureCompleted();
      }
    }

    internal void SetPosition( Rect position )
    {
      this.Left = position.X;
      this.Top = position.Y;
      this.Width = position.Width;
      this.Height = position.Height;
    }

    protected override void OnStateChanged( EventArgs e )
    {
      if ( PreviousWindowState == WindowState.Minimized && this.WindowState == WindowState.Normal && this.IsInFullScreen )
      {
        // This is done to set the window in full screen borderless mode after it was restored
        // from minimized state in full screen mode
        this.WindowStyle = WindowStyle.SingleBorderWindow;
        // Assigning the same value again would not count as a change, so the style first passes
        // through SingleBorderWindow.
        this.WindowStyle = WindowStyle.None;
      }

      base.OnStateChanged( e );
      // This is recorded after the base handler, so the next change compares against this state.
      PreviousWindowState = this.WindowState;
    }

    protected override void OnSourceInitialized( EventArgs e )
    {
      base.OnSourceInitialized( e );

      var source = (HwndSource)PresentationSource.FromVisual( this );
      if ( source != null )
      {
        this.handle = source.Handle;
        // The hook and the handle are only available from OnSourceInitialized onward.
        source.AddHook( this.WindowProc );

        if ( this.Layout.KioskMode )
        {
          NativeMethods.UpdateWindowStyle( source.Handle, 0, NativeMethods.WS_SYSMENU );
        }
      }

      // The initial state is applied here, once the window has a handle and a monitor. Normal
      // needs no action.
      switch ( this.Layout.InitialState )
      {
        case LayoutState.Maximized:
          if ( this.Layout.CanResize == true )
          {
            this.WindowState = WindowState.Maximized;
          }
          else
          {
            // If the initial state is maximized but the layout can't resize
            // we create a borderless goodies window first and
            // set the same size of the windows work area
            this.SetPosition( this.monitor.WorkArea );
          }

          break;

        case LayoutState.FullScreen:
          this.ToggleFullScreen();
          break;

        case LayoutState.Minimized:
          this.WindowState = WindowState.Minimized;
          break;
      }
    }

    protected override void OnContentRendered( EventArgs e )
    {
      base.OnContentRendered( e );
      ( (IContentPaneContent)this.Layout ).Focus();
    }

    protected override void OnClosing( CancelEventArgs e )
    {
      // A kiosk layout can close only after AllowCloseInKioskMode has been set.
      if ( this.Layout.KioskMode && !this.AllowCloseInKioskMode )
      {
        e.Cancel = true;
      }

      base.OnClosing( e );
    }

    protected override void OnClosed( EventArgs e )
    {
      // Layout and view model are disposed here, so neither may be used after the window closes.
      this.Layout.Dispose();
      if (this.DataContext is AcfWindowViewModel acfWindowViewModel)
      {
        acfWindowViewModel.Dispose();
      }

      base.OnClosed( e );
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      if ( e.Key == Key.F11 && this.Layout.CanToggleFullScreen )
      {
        this.ToggleFullScreen();
        e.Handled = true;
      }
      else if ( Keyboard.Modifiers.HasFlag( ModifierKeys.Alt | ModifierKeys.Shift ) && this.SlideInHostWindow != null )
      {
        // handle hot keys for slide in windows
        if ( this.SlideInHostWindow.HandleHotKeys( e.SystemKey ) )
        {
          e.Handled = true;
        }
      }
      else if ( e.Key == Key.Escape && this.SlideInHostWindow != null )
      {
        if ( this.SlideInHostWindow.HandleEscKey() )
        {
          e.Handled = true;
        }
      }

      base.OnPreviewKeyDown( e );
    }

    private void InitializeWindow()
    {
      // The chrome is kept in a field so ToggleFullScreen can reattach it when leaving full
      // screen.
      this.chrome = new WindowChrome
      {
        StyleKey = null,
        HasOuterGlow = false,
        ResizeBorderThickness = new Thickness( 5 )
      };
      WindowChrome.SetChrome( this, this.chrome );

      this.HasTitleBar = this.Layout.HasTitleBar;

      this.ResizeMode = this.Layout.CanResize ? ResizeMode.CanResize : ResizeMode.NoResize;
      this.ShowInTaskbar = this.Layout.DisplayInTaskbar;

      if ( this.Layout.HasSlideInPane )
      {
        this.InitializeSlideInHostWindow( this.Layout );
      }
    }

    private void ToggleFullScreen()
    {
      // The flag is flipped first, and the branch below handles the new state.
      this.IsInFullScreen = !this.IsInFullScreen;

      if ( this.IsInFullScreen )
      {
        // State and RestoreBounds are saved before resizing, so leaving full screen can return to
        // them.
        this.exitFullScreenState = this.WindowState;
        this.exitFullScreenPosition = this.RestoreBounds;

        this.HasTitleBar = false;
        this.ResizeMode = this.Layout.CanResize == true ? ResizeMode.CanMinimize : ResizeMode.NoResize;
        this.WindowStyle = WindowStyle.None;

        // Full screen covers the whole monitor area, including the taskbar. It falls back to the
        // primary monitor, and Normal state lets these bounds apply.
        MonitorInfo monitor = MonitorInfo.GetMonitor( this ) ?? MonitorInfo.PrimaryMonitor;
        this.SetPosition( monitor.MonitorArea );
        this.WindowState = WindowState.Normal;
        // The chrome is removed so a full-screen window has no resize border.
        WindowChrome.SetChrome( this, null );
      }
      else
      {
        WindowChrome.SetChrome( this, this.chrome );

        this.HasTitleBar = this.Layout.HasTitleBar;
        this.ResizeMode = this.Layout.CanResize == true ? ResizeMode.CanResize : ResizeMode.NoResize;
        this.WindowStyle = WindowStyle.SingleBorderWindow;
        this.WindowState = this.exitFullScreenState;

        Rect winPos = this.exitFullScreenPosition;
        // If the saved bounds lie on no monitor, the current monitor's work area is used. A
        // 1920x1040 area shrinks by an eighth per side to 1440x780, centered.
        if (MonitorInfo.GetMonitor( winPos ) == null)
        {
          winPos = ( MonitorInfo.GetMonitor( this ) ?? MonitorInfo.PrimaryMonitor ).WorkArea;
          if ( !this.IsMaximizedNoResize )
          {
            winPos.Inflate( -( winPos.Width / 8 ), -( winPos.Height / 8 ) );
          }
        }

        this.SetPosition( winPos );
      }
    }

    [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Conventional WndProc names" )]
    private IntPtr WindowProc( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
    {
      switch ( msg )
      {
        case NativeMethods.WM_SYSCOMMAND:
          {
            // Prevent moving the window when the layout is initially maximized and isn't allowed to resize.
            if ( ( wParam.ToInt32() & NativeMethods.SC_SIZE_MASK ) == ScMove && this.IsMaximizedNoResize == true )
            {
              handled = true;
            }

            break;
          }

        case WmInitMenuPopup:
          {
            // A non-zero high word of lParam means this is the window menu. Move is greyed there
            // while in full screen.
            if ( lParam.ToInt32() >> 16 != 0 && this.IsInFullScreen )
            {
              NativeMethods.EnableMenuItem( wParam, ScMove, NativeMethods.MFS_GRAYED | NativeMethods.MFS_DISABLED );
              handled = true;
            }

            break;
          }

        case NativeMethods.WM_DISPLAYCHANGE:
        case NativeMethods.WM_SETTINGCHANGE:
          {
            // WM_SETTINGCHANGE is acted on only for work-area changes. The monitor cache is
            // refreshed before the lookup.
            if ( msg == NativeMethods.WM_DISPLAYCHANGE || wParam.ToInt32() == NativeMethods.SPI_SETWORKAREA )
            {
              MonitorInfo.Refresh();
              if ( this.IsMaximizedNoResize )
              {
                MonitorInfo monitor = MonitorInfo.GetMonitor( this );
                if ( monitor != null )
                {
                  this.SetPosition( monitor.WorkArea );
                }
              }
            }

            break;
          }

        case NativeMethods.WM_MOVE:
          {
            this.OnWindowMoved();
            break;
          }
      }

      // Zero is always returned, and only the handled flag decides whether WPF continues
      // processing.
      return IntPtr.Zero;
    }
  }
}
