using System;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.RESTContracts;

namespace Eldatix.AP.RESTClient
{
    [Obsolete]
    public static partial class RESTClientExtensions
    {
        /// <summary>
        /// Attributes on one partial declaration apply to the whole type, so the Obsolete mark
        /// above covers every RESTClientExtensions member in every file. This wrapper fixes PUT and
        /// forwards the rest unchanged.
        /// </summary>
        public static Task<Stream> PutWriteStreamThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.WriteStreamThrowUnsuccessfulAsync(resourceUri, HttpMethod.Put, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Same as the PUT wrapper above, with POST as the verb.
        /// </summary>
        public static Task<Stream> PostWriteStreamThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.WriteStreamThrowUnsuccessfulAsync(resourceUri, HttpMethod.Post, accessCondition, completionOption, cancellationToken);
    }
}
