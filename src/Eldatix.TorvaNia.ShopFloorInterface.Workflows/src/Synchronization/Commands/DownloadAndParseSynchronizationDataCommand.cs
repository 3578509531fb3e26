/*
 * Downloads synchronization data for an id obtained from a callback, passes the response body to a
 * subclass parser, and then reports the body's length to a second callback. Subclasses supply only
 * ParseSynchronizationData. The whole download, parse and report step is retried up to three
 * times, with a growing random pause between tries.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal abstract class DownloadAndParseSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly ISynchronizationHttpClient _client;
        /// <summary>
        /// Called inside the retried action, so the id is read again on every attempt rather than
        /// fixed at construction.
        /// </summary>
        private readonly Func<string> _dataIdProvider;
        /// <summary>
        /// Receives the response Content-Length, or 0 when the header is absent.
        /// </summary>
        private readonly Action<long> _dataConsumer;
        private const string AddressFormat = "Synchronization/Download/?synchronizationId={0}";

        public DownloadAndParseSynchronizationDataCommand(
            ISynchronizationHttpClient client,
            Func<string> dataIdProvider,
            Action<long> dataConsumer)
        {
            _client = client;
            _dataIdProvider = dataIdProvider;
            _dataConsumer = dataConsumer;
        }

        protected override void OnExecute()
        {
            ExecuteInRetryMode(() =>
            {
                var httpResponseMessage = _client.GetAuthorizedAsync(
                    string.Format(AddressFormat, _dataIdProvider()),
                    Token).Result;
                httpResponseMessage.EnsureSuccessStatusCode();

                // Each retry repeats both the download and the parse, so the parser may run again
                // after a partly completed earlier attempt.
                using (var contentStream = httpResponseMessage.Content.ReadAsStreamAsync().Result)
                {
                    ParseSynchronizationData(contentStream);
                    // Runs only after parsing returns without throwing.
                    _dataConsumer(httpResponseMessage.Content.Headers.ContentLength.GetValueOrDefault());
                }
            }, 1, 3 /*max try count*/, Token);
        }

        /// <summary>
        /// Retries the action recursively, starting at tryNumber 1. A cancellation exception is
        /// never retried. The pause is a random 100–999 ms multiplied by the try number. For
        /// example, if try 1 fails the pause is 100–999 ms, if try 2 fails it is 200–1998 ms, and
        /// if try 3 fails the exception is rethrown.
        /// </summary>
        private void ExecuteInRetryMode(Action method, int tryNumber, int maximumNumberOfTries, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            try
            {
                method();
            }
            catch (Exception exc) when (!exc.IsOperationCanceledException())
            {
                if (tryNumber == maximumNumberOfTries)
                {
                    throw;
                }
                // Waiting on the token's wait handle ends the pause early on cancellation, and the
                // next line then throws.
                token.WaitHandle.WaitOne(new Random().Next(100, 1000) * tryNumber);
                token.ThrowIfCancellationRequested();
                ExecuteInRetryMode(method, ++tryNumber, maximumNumberOfTries, token);
            }
        }

        protected abstract void ParseSynchronizationData(Stream stream);
    }
}
