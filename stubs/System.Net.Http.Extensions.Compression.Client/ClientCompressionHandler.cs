// Stand-in for System.Net.Http.Extensions.Compression.Client (not the real library): decompresses
// responses whose Content-Encoding names one of the given compressors.
namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
    using System.IO;
    using System.IO.Compression;

    public interface ICompressor
    {
        string EncodingType { get; }

        Stream CreateDecompressionStream(Stream compressed);
    }

    public class GZipCompressor : ICompressor
    {
        public string EncodingType => "gzip";

        public Stream CreateDecompressionStream(Stream compressed) => new GZipStream(compressed, CompressionMode.Decompress);
    }

    public class DeflateCompressor : ICompressor
    {
        public string EncodingType => "deflate";

        public Stream CreateDecompressionStream(Stream compressed) => new DeflateStream(compressed, CompressionMode.Decompress);
    }
}

namespace System.Net.Http.Extensions.Compression.Client
{
    using System.Linq;
    using System.Net.Http.Extensions.Compression.Core.Compressors;
    using System.Threading;
    using System.Threading.Tasks;

    public class ClientCompressionHandler : DelegatingHandler
    {
        private readonly ICompressor[] _compressors;

        public ClientCompressionHandler(HttpMessageHandler innerHandler, params ICompressor[] compressors)
            : base(innerHandler)
        {
            _compressors = compressors;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Unlike the library, this stub adds no Accept-Encoding header to the request.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var encoding = response.Content?.Headers.ContentEncoding.LastOrDefault();
            var compressor = encoding == null ? null : _compressors.FirstOrDefault(c => string.Equals(c.EncodingType, encoding, StringComparison.OrdinalIgnoreCase));
            if (compressor == null)
            {
                return response;
            }

            var compressed = response.Content;
            var content = new StreamContent(compressor.CreateDecompressionStream(await compressed.ReadAsStreamAsync().ConfigureAwait(false)));
            foreach (var header in compressed.Headers.Where(h => h.Key != "Content-Encoding" && h.Key != "Content-Length"))
            {
                content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            response.Content = content;
            return response;
        }
    }
}
