using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    ///     Delegates write operations to an inner stream until the stream is closed, after which the result of the specified
    ///     task is checked for errors.
    /// </summary>
    internal sealed class ReportExceptionOnCloseStream : DelegatingStream
    {
        public ReportExceptionOnCloseStream(
            Stream stream,
            RestClient restClient,
            Task<HttpResponseMessage> task,
            CancellationToken cancellationToken)
            : base(stream)
        {
            if (restClient == null)
            {
                throw new ArgumentNullException(nameof(restClient));
            }

            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            _restClient = restClient;
            _task = task;
            _cancellationToken = cancellationToken;
        }
        
        public override void Close()
        {
            // The base stream is closed first so the pushed body ends and the server can reply.
            // Waiting before this would block on a request that cannot finish.
            base.Close();

            // This blocks the closing thread until the response arrives. Cancelling the token
            // throws OperationCanceledException.
            _task.Wait(_cancellationToken);

            if (_task.Exception != null)
            {
                throw _task.Exception;
            }

            var response = _task.Result;

            // Same threshold as SendThrowUnsuccessfulAsync: any status below 400 is success.
            if ((int) response.StatusCode < 400)
            {
                return;
            }

            // Create and throw appropriate rethrow exception
            throw _restClient.GetExceptionAsync(response, _cancellationToken).Result;
        }

        private readonly Task<HttpResponseMessage> _task;
        private readonly CancellationToken _cancellationToken;
        private readonly RestClient _restClient;
    }
}
