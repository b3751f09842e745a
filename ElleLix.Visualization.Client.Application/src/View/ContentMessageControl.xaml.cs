using System.Windows;

namespace ElleLix.Visualization.Client.Application.View
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// The error control use to report error that happened in various content types.
  /// </summary>
  public partial class ContentMessageControl : UserControl
  {
    /// <summary>
    /// The DP for the title property
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
    "Title",
    typeof( string ),
    typeof( ContentMessageControl ),
    new FrameworkPropertyMetadata( Properties.Resources.ContentNotAvailable_ErrorTitle ) );

    /// <summary>
    /// The DP for the message property
    /// </summary>
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
    "Message",
    typeof( string ),
    typeof( ContentMessageControl ),
    new FrameworkPropertyMetadata( Properties.Resources.ContentNotAvailable_ErrorDescription ) );

    /// <summary>
    /// The DP for the content property
    /// </summary>
    public static readonly DependencyProperty ContentNameProperty = DependencyProperty.Register(
    "ContentName",
    typeof( string ),
    typeof( ContentMessageControl ),
    new FrameworkPropertyMetadata( string.Empty ) );

    /// <summary>
    /// Initializes static members of the <see cref="ContentMessageControl" /> class.
    /// </summary>
    [SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Can't override metadata in an initializer" )]
    static ContentMessageControl()
    {
      // The default background becomes a red brush (228, 66, 54) for this type only. A style or
      // local value can still replace it.
      ContentMessageControl.BackgroundProperty.OverrideMetadata(
          typeof( ContentMessageControl ),
          new FrameworkPropertyMetadata( new SolidColorBrush( Color.FromRgb( 228, 66, 54 ) ) ) );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ContentMessageControl"/> class.
    /// </summary>
    public ContentMessageControl()
    {
      // Title and Message default to resource strings read once when the type initializes. A
      // window showing no bindings therefore still shows the generic unavailable text, in the
      // culture active at that time.
      InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the header.
    /// </summary>
    public string Title
    {
      get
      {
        return (string)this.GetValue( ContentMessageControl.TitleProperty );
      }

      set
      {
        this.SetValue( ContentMessageControl.TitleProperty, value );
      }
    }

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    public string Message
    {
      get
      {
        return (string)this.GetValue( ContentMessageControl.MessageProperty );
      }

      set
      {
        this.SetValue( ContentMessageControl.MessageProperty, value );
      }
    }

    /// <summary>
    /// Gets or sets the name of the content.
    /// </summary>
    public string ContentName
    {
      get
      {
        return (string)this.GetValue( ContentMessageControl.ContentNameProperty );
      }

      set
      {
        this.SetValue( ContentMessageControl.ContentNameProperty, value );
      }
    }
  }
}
