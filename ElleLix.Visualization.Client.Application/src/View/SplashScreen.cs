namespace ElleLix.Visualization.Client.Application.View
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Threading;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Threading;
  using ElleLix.Diagnostics;

  /// <summary>
  /// Represents the app's splash screen.
  /// </summary>
  public sealed class SplashScreen
  {
    /// <summary>
    /// Milliseconds, so the timed splash stays up for at least 10 seconds.
    /// </summary>
    private const int Duration = 10000;
    private readonly string splashscreenImagePath;
    private DispatcherTimer timer;
    private bool isTimeUp;
    private bool closeWhenTimeIsUp;

    private SplashScreenView splashScreenView;
    private Dispatcher splashDispatcher;
    private Stopwatch stopwatch;

    /// <summary>
    /// Initializes a new instance of the <see cref="SplashScreen"/> class.
    /// </summary>
    public SplashScreen()
    {
      this.splashscreenImagePath = SplashScreenUtil.GetSplashScreenImagePath( CultureInfo.CurrentUICulture.Name );
      this.stopwatch = new Stopwatch();
    }

    /// <summary>
    /// Gets the image source.
    /// </summary>
    public ImageSource ImageSource { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether [show progress].
    /// </summary>
    public bool ShowProgress { get; set; }

    /// <summary>
    /// Shows the with timer.
    /// </summary>
    public void ShowWithTimer()
    {
      // With no image for the current UI culture no splash is shown. splashDispatcher then stays
      // null, and the close methods only log.
      if ( string.IsNullOrWhiteSpace( this.splashscreenImagePath ) )
      {
        return;
      }

      // The event only has to live until ShowSplashscreen returns, because that method blocks on
      // it.
      using ( AutoResetEvent wait = new AutoResetEvent( false ) )
      {
        // The timer is created on the calling thread, so OnTimeUp runs on the caller's dispatcher,
        // not on the splash thread.
        this.timer = new DispatcherTimer();
        this.timer.Interval = TimeSpan.FromMilliseconds( Duration );
        this.timer.Tick += this.OnTimeUp;
        this.ShowSplashscreen( wait );

        this.timer.Start();
      }
    }

    /// <summary>
    /// Shows this instance.
    /// </summary>
    public void Show()
    {
      if ( string.IsNullOrWhiteSpace( this.splashscreenImagePath ) )
      {
        return;
      }

      using ( AutoResetEvent wait = new AutoResetEvent( false ) )
      {
        this.ShowSplashscreen( wait );
      }
    }

    private void ShowSplashscreen( AutoResetEvent wait )
    {
      this.stopwatch.Start();
      Logger.LogCustom( CustomFlags.Splashscreen, () => $"Splashscreen Start: {stopwatch.ElapsedMilliseconds} (ms)" );

      // The splash window runs on its own STA thread and dispatcher, so it keeps rendering while
      // the calling thread is busy starting up.
      Thread dispatcherThread = new Thread(
        new ThreadStart( () =>
        {
          this.ImageSource = SplashScreenUtil.GetSplashImage( this.splashscreenImagePath );

          this.splashScreenView = new SplashScreenView( this );

          // This is stored before wait.Set, so the caller sees it as non-null once WaitOne
          // returns.
          this.splashDispatcher = Dispatcher.CurrentDispatcher;

          wait.Set();
          Dispatcher.Run();
        } ) );

      dispatcherThread.SetApartmentState( ApartmentState.STA );
      // A background thread does not keep the process alive if the splash is never shut down.
      dispatcherThread.IsBackground = true;
      dispatcherThread.Start();

      // We use a thread (instead of e.g. Dispatcher.Invoke) to ensure 
      // we wait until the splash screen has loaded the Image
      wait.WaitOne();

      // This is queued on the splash dispatcher and runs once Dispatcher.Run is processing.
      this.splashDispatcher?
        .InvokeAsync( () => { this.splashScreenView.Show(); } );
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close()
    {
      // Shutting the dispatcher down ends Dispatcher.Run and with it the splash thread. The window
      // is never closed on its own.
      this.splashDispatcher?.InvokeShutdown();

      Logger.LogCustom( CustomFlags.Splashscreen, () => $"Splashscreen END: {stopwatch.ElapsedMilliseconds} (ms)" );
    }

    /// <summary>
    /// Closes the by timer.
    /// </summary>
    /// <param name="force"></param>
    public void CloseByTimer( bool force = false )
    {
      if ( this.splashDispatcher != null)
      {
        // A splash that is already shutting down needs no further close or log entry.
        if (this.splashDispatcher.HasShutdownStarted || this.splashDispatcher.HasShutdownFinished)
        {
          return;
        }
      }

      // This is set before the time check, so a timer that has not fired yet shuts the splash down
      // when it does.
      this.closeWhenTimeIsUp = true;

      // We wait until window classes are getting initialized (as the window might be opened immediately)
      if ( this.isTimeUp )
      {
        this.splashDispatcher?.InvokeShutdown();

        Logger.LogCustom( CustomFlags.Splashscreen, () => $"Splashscreen END: {stopwatch.ElapsedMilliseconds} (ms)" );
      }
      else
      {
        // Force Splash screen dispose
        // If splashscreen not makred disposed 
        // eaither timer will not cover or file handle of image will not free.
        // So No deterministic way of file save/delete operation.
        if ( force )
        {
          // This acts as if the timer had elapsed. Because closeWhenTimeIsUp is already set, the
          // splash shuts down now.
          this.OnTimeUp( this, EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Shows the error message.
    /// </summary>
    /// <param name="errorMessage">The error message.</param>
    /// <param name="title">The title.</param>
    public void ShowErrorMessage( string errorMessage, string title )
    {
      try
      {
        if ( this.splashDispatcher != null && !this.splashDispatcher.HasShutdownStarted )
        {
          // The splash view owns the box, and Invoke blocks the caller until the user dismisses
          // it. Once the splash is closed, the box is shown without an owner.
          this.splashDispatcher.Invoke( () => MessageBox.Show( this.splashScreenView, errorMessage, title ) );
        }
        else
        {
          MessageBox.Show( errorMessage, title );
        }
      }
      catch ( Exception exception )
      {
        Logger.LogError( () => $"Failed to show the error message {errorMessage}. Exception {exception.Message}" );
      }
    }

    private void OnTimeUp( object sender, EventArgs e )
    {
      // This is set first, so any later CloseByTimer shuts down at once instead of waiting.
      this.isTimeUp = true;
      if ( this.timer != null )
      {
        this.timer.Stop();
        this.timer.Tick -= this.OnTimeUp;
      }

      if ( this.closeWhenTimeIsUp )
      {
        this.splashDispatcher?.InvokeShutdown();
      }

      Logger.LogCustom( CustomFlags.Splashscreen, () => $"Splashscreen END: {stopwatch.ElapsedMilliseconds} (ms)" );
    }
  }
}
