/*
 * Forwards reads, writes, seeks, length, position and flush to a wrapped stream, giving subclasses
 * a base where they override only the members they change. The wrapper owns the inner stream, so
 * closing it closes the inner one too.
 */
using System;
using System.IO;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers
{
    public abstract class DelegatingStream : Stream
    {
        private readonly Stream _stream;

        protected DelegatingStream(Stream stream)
        {
            // The inner stream is required at construction, so no forwarded call can later
            // dereference a null stream.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _stream = stream;
        }

        public override void Close()
        {
            // The base close runs this stream's own dispose logic first; only after that is the
            // inner stream closed.
            base.Close();
            _stream.Close();
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public override bool CanRead => _stream.CanRead;
        public override bool CanSeek => _stream.CanSeek;
        public override bool CanWrite => _stream.CanWrite;
        public override long Length => _stream.Length;

        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }
    }
}
