// Stand-in for the client utility library's UserActivityWindow: the base window of the view-app
// windows. Here a plain WPF window.
using System.Windows;

namespace ElleLix.Client.CommonUtil
{
    public class UserActivityWindow : Window
    {
    }
}
