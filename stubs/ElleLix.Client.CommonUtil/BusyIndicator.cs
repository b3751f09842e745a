// Stand-in for the client utility library's BusyIndicator control shown on the splash screen. Here
// a plain content control.
using System.Windows.Controls;

namespace ElleLix.Client.CommonUtil
{
    public class BusyIndicator : ContentControl
    {
    }
}
