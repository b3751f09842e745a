// Stand-in for the client common library's StreamWrapper: passes every call through to the
// inner stream but leaves it open when the wrapper (or a reader/writer over it) is disposed.
using System.IO;

namespace ElleLix.Visualization.Client.Common
{
    public sealed class StreamWrapper : Stream
    {
        private readonly Stream inner;

        public StreamWrapper(Stream inner)
        {
            ThrowHelper.ThrowIfArgumentNull(inner, "inner");
            this.inner = inner;
        }

        public override bool CanRead => inner.CanRead;

        public override bool CanSeek => inner.CanSeek;

        public override bool CanWrite => inner.CanWrite;

        public override long Length => inner.Length;

        public override long Position
        {
            get => inner.Position;
            set => inner.Position = value;
        }

        public override void Flush() => inner.Flush();

        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);

        public override void SetLength(long value) => inner.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            // Only flush: the inner stream belongs to the caller.
            if (disposing && inner.CanWrite)
            {
                inner.Flush();
            }

            base.Dispose(disposing);
        }
    }
}
