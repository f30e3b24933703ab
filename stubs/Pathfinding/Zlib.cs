// Stand-in for the Ionic.Zlib copy bundled with A* (Pathfinding.Ionic.Zlib, absent here): GZipStream handing on to System.IO.Compression.
using System.IO;

namespace Pathfinding.Ionic.Zlib
{
    /// <summary>
    /// Both constructors pass through to System.IO.Compression.GZipStream. Read uses ReadAtLeast,
    /// so it returns the full count unless the data ends first. Seek, SetLength, Length and
    /// Position throw NotSupportedException.
    /// </summary>
    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    public class GZipStream : Stream
    {
        private readonly System.IO.Compression.GZipStream _inner;

        public GZipStream(Stream stream, CompressionMode mode) : this(stream, mode, false)
        {
        }

        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
        {
            var innerMode = mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress;
            _inner = new System.IO.Compression.GZipStream(stream, innerMode, leaveOpen);
        }

        public override bool CanRead { get { return _inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return _inner.CanWrite; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _inner.ReadAtLeast(new System.Span<byte>(buffer, offset, count), count, false);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _inner.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _inner.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
