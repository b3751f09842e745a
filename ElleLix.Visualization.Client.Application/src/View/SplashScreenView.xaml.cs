namespace ElleLix.Visualization.Client.Application.View
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;

  /// <summary>
  /// Represents the splash screen.
  /// </summary>
  public sealed partial class SplashScreenView : Window
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SplashScreenView"/> class.
    /// </summary>
    /// <param name="splashScreen">The splash screen.</param>
    public SplashScreenView( SplashScreen splashScreen )
    {
      // The DataContext is set before InitializeComponent, so ImageSource is already filled when
      // the bindings first resolve.
      this.DataContext = splashScreen;
      InitializeComponent();
    }
  }
}
