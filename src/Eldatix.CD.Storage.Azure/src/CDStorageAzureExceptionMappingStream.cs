/*
 * Wraps a stream returned by Azure blob calls so that exceptions it raises come out as
 * CDStorageException. Each member forwards to the inner stream inside WithTranslation, which hands
 * any caught exception to CDStorageAzureMapping.TranslateException. The Task-returning members
 * also chain ToCDStorageException, because WithTranslation only sees exceptions thrown while
 * starting the call, and faults that surface later in the returned task are mapped by that
 * continuation.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage
{
    internal sealed class CDStorageAzureExceptionMappingStream : Stream
    {
        /// <summary>
        /// The wrapped stream, which this wrapper disposes, so ownership passes to it on
        /// construction.
        /// </summary>
        private readonly Stream _inner;

        public CDStorageAzureExceptionMappingStream(Stream stream)
        {
            // A null stream is rejected at once rather than failing on first use.
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            _inner = stream;
        }

        #region Exception translation

        /// <summary>
        /// Runs the action and passes any exception to TranslateException, which throws the mapped
        /// CDStorageException in place of the original.
        /// </summary>
        private void WithTranslation(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                CDStorageAzureMapping.TranslateException(e);
                throw;
            }
        }

        /// <summary>
        /// Same as the action form but returns the call's value; used for reads, properties and the
        /// Task-returning methods.
        /// </summary>
        private T WithTranslation<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                CDStorageAzureMapping.TranslateException(e);
                throw;
            }
        }

        #endregion

        #region Inner

        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) =>
            WithTranslation(() => _inner.BeginRead(buffer, offset, count, callback, state));

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) =>
            WithTranslation(() => _inner.BeginWrite(buffer, offset, count, callback, state));

        public override bool CanTimeout =>
            WithTranslation(() => _inner.CanTimeout);

        public override void Close() =>
            WithTranslation(() => _inner.Close());

        /// <summary>
        /// Shows the two layers: a synchronous argument error from _inner.CopyToAsync is caught by
        /// WithTranslation, while a failure partway through the copy faults the returned task and
        /// is mapped by ToCDStorageException.
        /// </summary>
        public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken) =>
            WithTranslation(() => _inner.CopyToAsync(destination, bufferSize, cancellationToken)).ToCDStorageException();

        /// <summary>
        /// The inner stream is disposed only on an explicit dispose, not from a finalizer, and
        /// base.Dispose runs after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                WithTranslation(() => _inner.Dispose());
            base.Dispose(disposing);
        }

        public override int EndRead(IAsyncResult asyncResult) =>
            WithTranslation(() => _inner.EndRead(asyncResult));

        public override void EndWrite(IAsyncResult asyncResult) => 
            WithTranslation(() => _inner.EndWrite(asyncResult));

        public override void Flush() =>
            WithTranslation(_inner.Flush);

        public override Task FlushAsync(CancellationToken cancellationToken) =>
            WithTranslation(() => _inner.FlushAsync(cancellationToken)).ToCDStorageException();

        /// <summary>
        /// The int result of the read passes through the continuation unchanged, so zero still
        /// signals end of stream.
        /// </summary>
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
            WithTranslation(() => _inner.ReadAsync(buffer, offset, count, cancellationToken)).ToCDStorageException<int>();

        public override int ReadByte() =>
            WithTranslation(_inner.ReadByte);

        public override int ReadTimeout
        {
            get { return WithTranslation(() => _inner.ReadTimeout); }
            // The setter uses the action overload, so an exception the inner stream throws for an
            // unsupported timeout is translated too.
            set { WithTranslation(() => _inner.ReadTimeout = value); }
        }

        public override int Read(byte[] buffer, int offset, int count) =>
            WithTranslation(() => _inner.Read(buffer, offset, count));

        public override long Seek(long offset, SeekOrigin origin) =>
            WithTranslation(() => _inner.Seek(offset, origin));

        public override void SetLength(long value) =>
            WithTranslation(() => _inner.SetLength(value));

        public override void Write(byte[] buffer, int offset, int count) =>
            WithTranslation(() => _inner.Write(buffer, offset, count));

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
            WithTranslation(() => _inner.WriteAsync(buffer, offset, count, cancellationToken)).ToCDStorageException();

        public override void WriteByte(byte value) =>
            WithTranslation(() => _inner.WriteByte(value));

        public override int WriteTimeout
        {
            get { return WithTranslation(() => _inner.WriteTimeout); }
            set { WithTranslation(() => _inner.WriteTimeout = value); }
        }

        public override bool CanRead =>
            WithTranslation(() => _inner.CanRead);

        public override bool CanSeek =>
            WithTranslation(() => _inner.CanSeek);

        public override bool CanWrite =>
            WithTranslation(() => _inner.CanWrite);

        public override long Length =>
            WithTranslation(() => _inner.Length);

        public override long Position
        {
            get { return WithTranslation(() => _inner.Position); }
            set { WithTranslation(() => _inner.Position = value); }
        }

        #endregion
    }
}
