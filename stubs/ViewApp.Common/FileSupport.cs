// Stand-in for the client common library's FileSupport: runs a file operation again a few times
// when it fails with an IOException (for example a file still held open by another process).
using System;
using System.IO;
using System.Threading;

namespace ElleLix.Visualization.Client.Common
{
    public static class FileSupport
    {
        private const int Attempts = 3;
        private const int DelayMilliseconds = 100;

        public static T FuncWithRetry<T>(Func<T> func)
        {
            ThrowHelper.ThrowIfArgumentNull(func, "func");
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return func();
                }
                catch (IOException ex) when (attempt < Attempts && !(ex is FileNotFoundException) && !(ex is DirectoryNotFoundException))
                {
                    Thread.Sleep(DelayMilliseconds);
                }
            }
        }
    }
}
