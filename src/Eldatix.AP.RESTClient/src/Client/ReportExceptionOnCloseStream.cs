using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.AP.RESTClient.Client
{
    /// <summary>
    /// Passes writes to the request stream until it is closed; then waits for the response and throws
    /// the server's error if the request failed.
    /// </summary>
    internal sealed class ReportExceptionOnCloseStream : Stream
    {
        private readonly Stream _stream;
        private readonly Task<HttpResponseMessage> _task;
        private readonly CancellationToken _cancellationToken;

        public ReportExceptionOnCloseStream(Stream stream, Task<HttpResponseMessage> task, CancellationToken cancellationToken)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _task = task ?? throw new ArgumentNullException(nameof(task));
            _cancellationToken = cancellationToken;
        }

        public override bool CanRead => _stream.CanRead;

        public override bool CanSeek => _stream.CanSeek;

        public override bool CanWrite => _stream.CanWrite;

        public override long Length => _stream.Length;

        public override long Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        public override void Flush() => _stream.Flush();

        public override int Read(byte[] buffer, int offset, int count) => _stream.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => _stream.Seek(offset, origin);

        public override void SetLength(long value) => _stream.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _stream.WriteAsync(buffer, offset, count, cancellationToken);

        public override void Close()
        {
            // The request body ends here, so the server can answer.
            _stream.Close();
            base.Close();

            _task.Wait(_cancellationToken);
            var response = _task.Result;
            if (!response.IsSuccessStatusCode)
            {
                throw response.GetExceptionAsync(_cancellationToken).Result;
            }
        }
    }
}
