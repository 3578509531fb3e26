// Stand-in for Microsoft.Owin.Host.HttpListener (not the real library): serves the OWIN pipeline
// on a System.Net.HttpListener.
namespace Microsoft.Owin.Host.HttpListener
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class OwinHttpListener : IDisposable
    {
        private readonly System.Net.HttpListener _listener = new System.Net.HttpListener();
        private readonly CancellationTokenSource _stopping = new CancellationTokenSource();
        private OwinMiddleware _app;
        private SemaphoreSlim _requests;
        private int _maxAccepts = Environment.ProcessorCount * 5;
        private int _maxRequests = int.MaxValue;
        private long _queueLimit = 1000;

        public System.Net.HttpListener Listener => _listener;

        public void GetRequestProcessingLimits(out int maxAccepts, out int maxRequests)
        {
            maxAccepts = _maxAccepts;
            maxRequests = _maxRequests;
        }

        public void SetRequestProcessingLimits(int maxAccepts, int maxRequests)
        {
            if (maxAccepts <= 0 || maxRequests <= 0)
            {
                throw new ArgumentOutOfRangeException(maxAccepts <= 0 ? nameof(maxAccepts) : nameof(maxRequests));
            }

            _maxAccepts = maxAccepts;
            _maxRequests = maxRequests;
        }

        /// <summary>System.Net.HttpListener offers no queue length setting; the value is kept for callers.</summary>
        public void SetRequestQueueLimit(long limit)
        {
            if (limit <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(limit));
            }

            _queueLimit = limit;
        }

        internal void Start(IEnumerable<string> prefixes, OwinMiddleware app)
        {
            _app = app;
            foreach (var prefix in prefixes)
            {
                _listener.Prefixes.Add(prefix.EndsWith("/", StringComparison.Ordinal) ? prefix : prefix + "/");
            }

            _listener.Start();
            _requests = new SemaphoreSlim(_maxRequests == int.MaxValue ? int.MaxValue : _maxRequests);
            for (var i = 0; i < Math.Min(_maxAccepts, 64); i++)
            {
                Task.Run(AcceptLoopAsync);
            }
        }

        private async Task AcceptLoopAsync()
        {
            while (!_stopping.IsCancellationRequested)
            {
                HttpListenerContext listenerContext;
                try
                {
                    await _requests.WaitAsync(_stopping.Token).ConfigureAwait(false);
                    listenerContext = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (_stopping.IsCancellationRequested || !_listener.IsListening)
                {
                    return;
                }

                _ = ProcessAndReleaseAsync(listenerContext);
            }
        }

        private async Task ProcessAndReleaseAsync(HttpListenerContext listenerContext)
        {
            try
            {
                await ProcessRequestAsync(listenerContext).ConfigureAwait(false);
            }
            finally
            {
                _requests.Release();
            }
        }

        private async Task ProcessRequestAsync(HttpListenerContext listenerContext)
        {
            var request = listenerContext.Request;
            var response = listenerContext.Response;
            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in request.Headers.AllKeys)
            {
                requestHeaders[name] = request.Headers.GetValues(name);
            }

            var responseBody = new ResponseStream(response, requestHeaders, request.HttpMethod == "HEAD");
            var url = request.Url;
            // PathBase is always empty here, and the whole path goes to RequestPath, whereas
            // Microsoft.Owin's listener takes the matched prefix's path as PathBase. CallCancelled
            // is the listener-wide token, so it fires only on Dispose and not when the client
            // disconnects, as it does in the real listener.
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = url.Scheme,
                ["owin.RequestPathBase"] = string.Empty,
                ["owin.RequestPath"] = Uri.UnescapeDataString(url.AbsolutePath),
                ["owin.RequestQueryString"] = url.Query.TrimStart('?'),
                ["owin.RequestProtocol"] = "HTTP/" + request.ProtocolVersion,
                ["owin.RequestHeaders"] = requestHeaders,
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.ResponseBody"] = responseBody,
                ["owin.CallCancelled"] = _stopping.Token,
                ["server.RemoteIpAddress"] = request.RemoteEndPoint?.Address.ToString(),
                ["server.RemotePort"] = request.RemoteEndPoint?.Port.ToString(),
                ["server.LocalIpAddress"] = request.LocalEndPoint?.Address.ToString(),
                ["server.LocalPort"] = request.LocalEndPoint?.Port.ToString(),
                ["server.IsLocal"] = request.IsLocal,
                [typeof(HttpListenerContext).FullName] = listenerContext,
            };
            var context = new OwinContext(environment);
            responseBody.Context = context;

            try
            {
                await _app.Invoke(context).ConfigureAwait(false);
                responseBody.SendHeaders();
                response.Close();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                if (!responseBody.HeadersSent)
                {
                    response.StatusCode = 500;
                    response.Close();
                }
                else
                {
                    response.Abort();
                }
            }
        }

        public void Dispose()
        {
            _stopping.Cancel();
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Writes the status and headers from the OWIN environment on the first write, then passes
        /// the body to the listener response.
        /// </summary>
        private sealed class ResponseStream : Stream
        {
            private readonly HttpListenerResponse _response;
            private readonly bool _discardBody;

            public ResponseStream(HttpListenerResponse response, IDictionary<string, string[]> requestHeaders, bool discardBody)
            {
                _response = response;
                _discardBody = discardBody;
            }

            public IOwinContext Context { get; set; }

            public bool HeadersSent { get; private set; }

            public void SendHeaders()
            {
                if (HeadersSent)
                {
                    return;
                }

                HeadersSent = true;
                var owinResponse = Context.Response;
                _response.StatusCode = owinResponse.StatusCode;
                if (owinResponse.ReasonPhrase != null)
                {
                    _response.StatusDescription = owinResponse.ReasonPhrase;
                }

                var chunked = true;
                foreach (var header in owinResponse.Headers.ToList())
                {
                    var value = string.Join(",", header.Value);
                    switch (header.Key.ToLowerInvariant())
                    {
                        case "content-length":
                            _response.ContentLength64 = long.Parse(value);
                            chunked = false;
                            break;
                        case "content-type":
                            _response.ContentType = value;
                            break;
                        case "transfer-encoding":
                        case "keep-alive":
                        case "connection":
                            break;
                        default:
                            foreach (var item in header.Value)
                            {
                                _response.Headers.Add(header.Key, item);
                            }

                            break;
                    }
                }

                if (chunked && !_discardBody && owinResponse.StatusCode != 204 && owinResponse.StatusCode != 304)
                {
                    _response.SendChunked = true;
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                SendHeaders();
                if (!_discardBody && count > 0)
                {
                    _response.OutputStream.Write(buffer, offset, count);
                }
            }

            public override async Task WriteAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
            {
                SendHeaders();
                if (!_discardBody && count > 0)
                {
                    await _response.OutputStream.WriteAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
                }
            }

            public override void Flush()
            {
                SendHeaders();
                if (!_discardBody)
                {
                    _response.OutputStream.Flush();
                }
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
