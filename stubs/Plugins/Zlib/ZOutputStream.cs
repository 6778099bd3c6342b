// Replaces ComponentAce zlib (ComponentAce.Compression.Libs.zlib): ZOutputStream hands its work on to
// System.IO.Compression.ZLibStream.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    public static class zlibConst
    {
        public const int Z_DEFAULT_COMPRESSION = -1;
    }

    /// <summary>
    /// A write-only stream over an output stream. Built with a level it deflates what is written into
    /// zlib format (complete once closed); built without one it inflates zlib data as it is written,
    /// so the output stream holds the inflated bytes after each Write.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly ZLibStream deflater;
        private readonly MemoryStream pending;
        private readonly ZLibStream inflater;
        private bool closed;

        /// <summary>Inflates the zlib data written to this stream into output.</summary>
        public ZOutputStream(Stream output)
        {
            this.output = output;
            pending = new MemoryStream();
            inflater = new ZLibStream(new PendingInput(pending), CompressionMode.Decompress);
        }

        /// <summary>Deflates what is written to this stream into output; level -1 is the default, 0 stores.</summary>
        public ZOutputStream(Stream output, int level)
        {
            this.output = output;
            CompressionLevel compressionLevel = level == 0 ? CompressionLevel.NoCompression
                : level >= 1 && level <= 3 ? CompressionLevel.Fastest
                : level == 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal;
            deflater = new ZLibStream(output, compressionLevel, true);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return !closed; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (closed)
            {
                throw new ObjectDisposedException("ZOutputStream");
            }
            if (deflater != null)
            {
                deflater.Write(buffer, offset, count);
                return;
            }
            long readAt = pending.Position;
            pending.Seek(0, SeekOrigin.End);
            pending.Write(buffer, offset, count);
            pending.Position = readAt;
            var chunk = new byte[8192];
            int n;
            while ((n = inflater.Read(chunk, 0, chunk.Length)) > 0)
            {
                output.Write(chunk, 0, n);
            }
        }

        public override void Flush()
        {
            if (deflater != null && !closed)
            {
                deflater.Flush();
            }
            output.Flush();
        }

        /// <summary>Finishes the zlib data (deflating) and closes the output stream.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !closed)
            {
                closed = true;
                if (deflater != null)
                {
                    deflater.Dispose();
                }
                else
                {
                    inflater.Dispose();
                }
                output.Dispose();
            }
            base.Dispose(disposing);
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        /// <summary>The inflater's input: answers what has been written so far, and 0 when it runs dry.</summary>
        private sealed class PendingInput : Stream
        {
            private readonly MemoryStream pending;

            public PendingInput(MemoryStream pending)
            {
                this.pending = pending;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return pending.Read(buffer, offset, count);
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
