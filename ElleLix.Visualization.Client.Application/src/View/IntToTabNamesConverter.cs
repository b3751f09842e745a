namespace ElleLix.Visualization.Client.Application.View
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// Converter for binding the tab header names
  /// </summary>
  public class IntToTabNamesConverter : IMultiValueConverter
  {
    /// <summary>
    /// Convert the integer to generate Tab headerNames
    /// </summary>
    /// <param name="values">Topic active and total number of topics</param>
    /// <param name="targetType">Type to be converted to</param>
    /// <param name="parameter">The converter parameter to use</param>
    /// <param name="culture">Culture information</param>
    /// <returns>string array</returns>
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      /* values[0]: Checks the whether the Topic switcher is active
       * values[1]: Gets the Total number of topics
      */
      if ( values == null ||
        values[ 0 ].GetType() != typeof( bool ) ||
        values[ 1 ].GetType() != typeof( int ) )
      {
        // Both items must be non-null. Wrong types yield null, so no headers are shown.
        return null;
      }

      // While the topic switcher is inactive, no header array is produced.
      if ( !(bool)values[ 0 ] )
      {
        return null;
      }

      int maxTabNumber = (int)values[ 1 ];

      // A count of zero gives an empty array, and a negative count throws OverflowException.
      string[] headerNames = new string[maxTabNumber];

      for (int topicNumber = 0; topicNumber < maxTabNumber; topicNumber++)
      {
        // Numbers are 1-based: a count of 3 formats the resource with 1, 2 and 3.
        headerNames[topicNumber] = string.Format(CultureInfo.CurrentCulture, Properties.Resources.PaneEditor_Tab_Header, topicNumber + 1);
      }

      return headerNames;
    }

    /// <summary>
    /// Convert back to return types
    /// </summary>
    /// <param name="value">Value from target</param>
    /// <param name="targetTypes">Array of types supported for conversion</param>
    /// <param name="parameter">The converter parameter to use</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Array of values</returns>
    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
      // return null to avoid preventing binding
      return null;
    }
  }
}
