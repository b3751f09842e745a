// Stand-in for the client utility library's ThreadSupport: runs an action on the dispatcher of the
// element it belongs to, directly when the caller is already on that thread.
using System;
using System.Windows.Threading;

namespace ElleLix.Client.CommonUtil
{
    public static class ThreadSupport
    {
        public static void Invoke(DispatcherObject element, Action action)
        {
            ThrowHelper.ThrowIfArgumentNull(element, "element");
            ThrowHelper.ThrowIfArgumentNull(action, "action");
            if (element.Dispatcher == null || element.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                element.Dispatcher.Invoke(action);
            }
        }
    }
}
