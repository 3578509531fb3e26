using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.RESTContracts;

namespace Eldatix.AP.RESTClient
{
    public static partial class RESTClientExtensions
    {
        /// <summary>
        /// Fixes GET and forwards the byte bounds as given. Both are null by default, and no order
        /// or range check is made on them here.
        /// </summary>
        public static Task<RESTResource> GetReadAsStreamThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            long? bytesFrom = null,
            long? bytesTo = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsStreamThrowUnsuccessfulAsync(resourceUri, HttpMethod.Get, accessCondition, bytesFrom, bytesTo, completionOption, cancellationToken);

        /// <summary>
        /// content is required here, unlike the alias overloads where it defaults to null. TIn is
        /// inferred from it.
        /// </summary>
        public static Task<RESTResource> PutReadAsStreamThrowUnsuccessfulAsync<TIn>(this RESTClient restClient,
            string resourceUri,
            TIn content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsStreamThrowUnsuccessfulAsync<TIn>(resourceUri, HttpMethod.Put, content, accessCondition, completionOption, cancellationToken);
    }
}
