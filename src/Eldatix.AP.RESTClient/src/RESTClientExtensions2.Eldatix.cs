using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.RESTContracts;

namespace Eldatix.AP.RESTClient
{
    // Alias
    public static partial class RESTClientExtensions
    {
        #region CreateXXXRequest

        /// <summary>
        /// The returned HttpRequestMessage is IDisposable, and HttpClient refuses to send the same
        /// message instance twice, so build a fresh one for each send. accessCondition and content
        /// default to null and are forwarded unchanged.
        /// </summary>
        public static HttpRequestMessage CreateGetRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Get, accessCondition, content);

        public static HttpRequestMessage CreateDeleteRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Delete, accessCondition, content);

        public static HttpRequestMessage CreateHeadRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Head, accessCondition, content);

        public static HttpRequestMessage CreateOptionsRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Options, accessCondition, content);

        public static HttpRequestMessage CreatePostRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Post, accessCondition, content);

        public static HttpRequestMessage CreatePutRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Put, accessCondition, content);

        public static HttpRequestMessage CreateTraceRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, HttpMethod.Trace, accessCondition, content);

        /// <summary>
        /// The .NET Framework 4.6.2 HttpMethod type has no Patch property, so a new
        /// HttpMethod("PATCH") is built on every call. HttpMethod equality compares the method name
        /// without regard to case, so these instances still equal one another and any other "PATCH"
        /// method.
        /// </summary>
        public static HttpRequestMessage CreatePatchRequest(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null)
            => restClient.CreateRequest(resourceUri, new HttpMethod("PATCH"), accessCondition, content);

        #endregion CreateXXXRequest

        #region IfExists

        /// <summary>
        /// These wrappers return only a bool. Which responses count as existing is decided inside
        /// IfExistsAsync; here only the verb is fixed.
        /// </summary>
        public static Task<bool> GetIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Get, accessCondition, completionOption, cancellationToken);

        public static Task<bool> DeleteIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Delete, accessCondition, completionOption, cancellationToken);

        public static Task<bool> HeadIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Head, accessCondition, completionOption, cancellationToken);

        public static Task<bool> OptionsIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Options, accessCondition, completionOption, cancellationToken);

        public static Task<bool> PostIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Post, accessCondition, completionOption, cancellationToken);

        public static Task<bool> PutIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Put, accessCondition, completionOption, cancellationToken);

        public static Task<bool> TraceIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, HttpMethod.Trace, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Built per call as in CreatePatchRequest, since Framework 4.6.2 offers no
        /// HttpMethod.Patch.
        /// </summary>
        public static Task<bool> PatchIfExistsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.IfExistsAsync(resourceUri, new HttpMethod("PATCH"), accessCondition, completionOption, cancellationToken);

        #endregion IfExists

        #region TOut ReadAsThrowUnsuccessfulAsync<TIn, TOut>(...)

        /// <summary>
        /// TOut appears only in the return type and C# has no partial inference, so callers spell
        /// out both type arguments, e.g. &lt;object, string&gt;. The class constraint on TIn is
        /// what allows content to default to null.
        /// </summary>
        public static Task<TOut> GetReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Get, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> DeleteReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Delete, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> HeadReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Head, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> OptionsReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Options, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> PostReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Post, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> PutReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Put, content, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> TraceReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, HttpMethod.Trace, content, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Same hand-built PATCH method. Both type arguments must still be given explicitly.
        /// </summary>
        public static Task<TOut> PatchReadAsThrowUnsuccessfulAsync<TIn, TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            TIn content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            where TIn : class
            => restClient.ReadAsThrowUnsuccessfulAsync<TIn, TOut>(resourceUri, new HttpMethod("PATCH"), content, accessCondition, completionOption, cancellationToken);

        #endregion TOut ReadAsThrowUnsuccessfulAsync<TIn, TOut>(...)

        #region TOut ReadAsThrowUnsuccessfulAsync<TOut>(...)

        /// <summary>
        /// Picked over the &lt;TIn, TOut&gt; overloads by type-argument count. There is no content
        /// parameter, so the caller cannot supply a body through this group.
        /// </summary>
        public static Task<TOut> GetReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Get, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> DeleteReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Delete, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> HeadReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Head, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> OptionsReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Options, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> PostReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Post, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> PutReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Put, accessCondition, completionOption, cancellationToken);

        public static Task<TOut> TraceReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, HttpMethod.Trace, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method, as in CreatePatchRequest.
        /// </summary>
        public static Task<TOut> PatchReadAsThrowUnsuccessfulAsync<TOut>(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.ReadAsThrowUnsuccessfulAsync<TOut>(resourceUri, new HttpMethod("PATCH"), accessCondition, completionOption, cancellationToken);

        #endregion TOut ReadAsThrowUnsuccessfulAsync<TOut>(...)

        #region HttpResponseMessage SendAsync(...)

        /// <summary>
        /// Each wrapper in this group fixes the verb and forwards the other arguments unchanged.
        /// ResponseContentRead, the default throughout, makes the task finish only after the whole
        /// response body is read. Pass ResponseHeadersRead to get control back once headers arrive,
        /// e.g. for large bodies.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Get, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Delete, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Under HTTP a HEAD response carries no body, so only the status line and headers come
        /// back.
        /// </summary>
        public static Task<HttpResponseMessage> HeadAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Head, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Options, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Post, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Put, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Trace, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// PATCH has no static HttpMethod on this framework, so one is created per call.
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, new HttpMethod("PATCH"), accessCondition, completionOption, cancellationToken);

        #endregion HttpResponseMessage SendAsync(...)

        #region HttpResponseMessage GenericSendAsync<T>(...)

        /// <summary>
        /// T is inferred from content and has no constraint, so value types are accepted too.
        /// content is required, which sets these apart from the HttpContent overloads below, where
        /// content is optional and sits after accessCondition.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Get, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Delete, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> HeadAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Head, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Options, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Post, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Put, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, HttpMethod.Trace, content, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method. T is inferred from content as in the other generic wrappers.
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync<T>(resourceUri, new HttpMethod("PATCH"), content, accessCondition, completionOption, cancellationToken);

        #endregion HttpResponseMessage GenericSendAsync<T>(...)

        #region HttpResponseMessage SendAsync(... Content content ...)

        /// <summary>
        /// Here content comes after accessCondition, so pass it by name (content: ...). Given
        /// positionally straight after resourceUri, it would fill the accessCondition slot.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Get, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Delete, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> HeadAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Head, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Options, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Post, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Put, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, HttpMethod.Trace, accessCondition, content, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method. Pass content by name, as above.
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendAsync(resourceUri, new HttpMethod("PATCH"), accessCondition, content, completionOption, cancellationToken);

        #endregion HttpResponseMessage SendAsync(... Content content ...)

        #region HttpResponseMessage SendThrowUnsuccessful(...)

        /// <summary>
        /// Same argument list as the plain send group above. The only difference is the target,
        /// SendThrowUnsuccessfulAsync, which decides what counts as unsuccessful and how it is
        /// reported.
        /// </summary>
        public static Task<HttpResponseMessage> GetThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Get, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Delete, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// HEAD replies have no body, so status and headers are all there is to check.
        /// </summary>
        public static Task<HttpResponseMessage> HeadThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Head, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Options, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Post, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Put, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Trace, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method, as in the other groups.
        /// </summary>
        public static Task<HttpResponseMessage> PatchThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, new HttpMethod("PATCH"), accessCondition, completionOption, cancellationToken);

        #endregion HttpResponseMessage SendThrowUnsuccessful(...)

        #region HttpResponseMessage GenericSendThrowUnsuccessful<T>(...)

        /// <summary>
        /// Generic counterpart of the throwing group. T is inferred from content, which is
        /// required, and goes to SendThrowUnsuccessfulAsync&lt;T&gt; with the verb fixed.
        /// </summary>
        public static Task<HttpResponseMessage> GetThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Get, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Delete, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> HeadThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Head, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Options, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Post, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Put, content, accessCondition, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, HttpMethod.Trace, content, accessCondition, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method. content is required.
        /// </summary>
        public static Task<HttpResponseMessage> PatchThrowUnsuccessfulAsync<T>(this RESTClient restClient,
            string resourceUri,
            T content,
            RESTAccessCondition accessCondition = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync<T>(resourceUri, new HttpMethod("PATCH"), content, accessCondition, completionOption, cancellationToken);

        #endregion HttpResponseMessage GenericSendThrowUnsuccessful<T>(...)

        #region HttpResponseMessage SendThrowUnsuccessful(... Content content ...)

        /// <summary>
        /// As in the plain HttpContent group, content sits after accessCondition and is best passed
        /// by name.
        /// </summary>
        public static Task<HttpResponseMessage> GetThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Get, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> DeleteThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Delete, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> HeadThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Head, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> OptionsThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Options, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PostThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Post, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> PutThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Put, accessCondition, content, completionOption, cancellationToken);

        public static Task<HttpResponseMessage> TraceThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, HttpMethod.Trace, accessCondition, content, completionOption, cancellationToken);

        /// <summary>
        /// Hand-built PATCH method. content is optional and best passed by name.
        /// </summary>
        public static Task<HttpResponseMessage> PatchThrowUnsuccessfulAsync(this RESTClient restClient,
            string resourceUri,
            RESTAccessCondition accessCondition = null,
            HttpContent content = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken cancellationToken = default(CancellationToken))
            => restClient.SendThrowUnsuccessfulAsync(resourceUri, new HttpMethod("PATCH"), accessCondition, content, completionOption, cancellationToken);

        #endregion HttpResponseMessage SendThrowUnsuccessful(... Content content ...)
    }
}
