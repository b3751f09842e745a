using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Client.Application.View
{
  /// <summary>
  ///   This class hide pane handles on all
  ///   the slide in windows except the slide in window
  ///   whose direction is same as active edge
  /// </summary>
  public class ActiveSlideInPaneHandleVisibilityConverter : IMultiValueConverter
  {
    /// <summary>
    ///   From Multiple values it takes first value shall be a Side and will
    ///   convert to PaneSplitDirection and second value
    ///   shall be a slide in window and its edge shall be compared with
    ///   active edge then returns visibility
    /// </summary>
    /// <param name="values">value[0]- Active window edge, value[1]- SlideInWindow </param>
    /// <param name="targetType">Output requested type Visibility</param>
    /// <param name="parameter">The converter parameter to use</param>
    /// <param name="culture">The culture to use for conversion</param>
    /// <returns> Returns the output requested type Visibility</returns>
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      object valueSide = values[0];
      SlideInWindow window = values[1] as SlideInWindow;

      ActiproSoftware.Windows.Controls.Side side;
      // values[0] may be a Side or its name, because only its string form is parsed. values[0]
      // must be non-null, and values must hold at least two items. Anything unparsable, or a
      // second item that is not a SlideInWindow, ends at the Visible fallback.
      if ( Enum.TryParse( valueSide.ToString(), out side ) && window != null )
      {
        PaneSplitDirection dir = PaneSplitDirection.None;

        // Each Side maps to the edge of the same name, as the dock site's auto-hide containers
        // do. Any other Side keeps None.
        switch ( side )
        {
          case Side.Right:
            dir = PaneSplitDirection.Right;
            break;

          case Side.Left:
            dir = PaneSplitDirection.Left;
            break;

          case Side.Top:
            dir = PaneSplitDirection.Top;
            break;

          case Side.Bottom:
            dir = PaneSplitDirection.Bottom;
            break;
        }

        // The handle is hidden only when the edge matches and the pane is Open or Opening. A
        // Closed or Closing pane on that edge keeps its handle.
        if ( window.SlideInEdge != dir
          || ( window.SlideInState != SlideInState.Open && window.SlideInState != SlideInState.Opening ) )
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Collapsed;
        }
      }
      return Visibility.Visible;
    }

    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}
