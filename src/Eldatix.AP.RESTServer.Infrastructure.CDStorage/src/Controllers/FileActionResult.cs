/*
 * Web API result that returns a stream as a file download. The stream factory runs only when
 * ExecuteAsync is called, and a null stream yields a 404 with no body. Otherwise the response
 * carries an attachment disposition with the file name, an ETag formatted by
 * BlobController.DecorateEtag when one was given, and a content type when one was given.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers
{
    public class FileActionResult : IHttpActionResult
    {
        private readonly string _etag;
        private readonly string _fileName;
        private readonly string _contentType;
        private readonly Func<Stream> _getFile;

        public FileActionResult(string fileName, string etag, Func<Stream> getFile) : this(fileName, etag, "application/octet-stream", getFile)
        {
        }

        public FileActionResult(string fileName, string etag, string contentType, Func<Stream> getFile)
        {
            _etag = etag;
            _fileName = fileName;
            _getFile = getFile;
            _contentType = contentType;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var file = _getFile();
            if (file == null)
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            // The stream is disposed along with the response content, so whoever supplies _getFile
            // must not dispose it.
            var response = new HttpResponseMessage { Content = new StreamContent(file) };
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = _fileName };

            if (!string.IsNullOrEmpty(_etag))
            {
                response.Headers.ETag = new EntityTagHeaderValue(BlobController.DecorateEtag(_etag));
            }

            // Passing null or an empty string to the four-argument constructor leaves the
            // Content-Type header unset.
            if (!string.IsNullOrEmpty(_contentType))
            {
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(_contentType);
            }

            return Task.FromResult(response);
        }
    }
}
