// Stand-in for the client utility library's small extensions: raising an event and testing a
// sequence for emptiness.
using System;
using System.Collections;

namespace ElleLix.Client.CommonUtil
{
    public static class Extensions
    {
        public static void Raise(this EventHandler handler, object sender)
        {
            handler?.Invoke(sender, EventArgs.Empty);
        }

        public static bool IsEmpty(this IEnumerable source)
        {
            ThrowHelper.ThrowIfArgumentNull(source, "source");
            var enumerator = source.GetEnumerator();
            return !enumerator.MoveNext();
        }
    }
}
