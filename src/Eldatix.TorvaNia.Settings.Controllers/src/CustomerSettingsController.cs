/*
 * Serves the single customer settings record over Web API. It returns the record as data, sends
 * its logo image with a content type, takes a multipart upload that adds or replaces the image,
 * and deletes the record. Every action goes through the injected ICustomerSettingsService. When no
 * record exists, the logo action answers with a placeholder PNG embedded in this assembly, read
 * into memory by ReadStream.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.Application.Filters;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class CustomerSettingsController : ApiController
    {
        /// <summary>
        /// Used for the placeholder image and for a stored record whose MimeType is null or empty.
        /// </summary>
        private static readonly string defaultImageMimeType = "image/png";
        private readonly ICustomerSettingsService _settingService;

        public CustomerSettingsController(ICustomerSettingsService settingService)
        {
            this._settingService = settingService;
        }

        [HttpGet]
        public IHttpActionResult Get()
        {
            // SingleOrDefault yields null when the service returns no record and throws when it
            // returns more than one, so at most one customer record is expected; with no record
            // the response is Ok(null).
            var setting = _settingService.Get().SingleOrDefault();
            return Ok(setting);
        }

        [ForceCacheActionFilter]
        [HttpGet]
        public IHttpActionResult GetCustomerLogo()
        {
            var setting = _settingService.Get().SingleOrDefault();
            if (setting == null)
            {
                // The resource name is this class's namespace plus
                // ".Images.placeholder_empty.png", so moving the class to another namespace or
                // renaming the image changes the name looked up.
                var emptyImageStream =
                    ReadStream(
                        typeof (CustomerSettingsController).Assembly.GetManifestResourceStream(
                            typeof (CustomerSettingsController).Namespace + ".Images.placeholder_empty.png"));
                var emptyResponse = new HttpResponseMessage(HttpStatusCode.OK);
                emptyResponse.Content = new ByteArrayContent(emptyImageStream);
                emptyResponse.Content.Headers.ContentType = new MediaTypeHeaderValue(defaultImageMimeType);
                return ResponseMessage(emptyResponse);
            }

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new ByteArrayContent(setting.Content);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue(
                string.IsNullOrEmpty(setting.MimeType) ? defaultImageMimeType : setting.MimeType);
            return ResponseMessage(result);
        }

        [HttpPost]
        public async Task<IHttpActionResult> UploadImageFile()
        {
            try
            {
                var provider = new MultipartMemoryStreamProvider();
                await Request.Content.ReadAsMultipartAsync(provider);
                // Only the first multipart section is read and any other parts are ignored; an
                // upload with no sections makes this index throw, which ends in the catch below.
                var imageByteStream = await provider.Contents[0].ReadAsStreamAsync();

                // The Id of the record returned by the service is sent back to the client.
                var result = _settingService.AddOrUpdate(imageByteStream);
                return Ok(result.Id);
            }
            catch
            {
                // Every failure while reading the request or in AddOrUpdate gets this same 400
                // message.
                return BadRequest("CannotConverterImageTypeDocumentToRealImage");
            }
        }

        [HttpDelete]
        public IHttpActionResult Delete()
        {
            if (!this.ModelState.IsValid)
            {
                return this.BadRequest();
            }

            // A false result from Delete becomes 404, and a successful delete answers 204 with no
            // body.
            if (!_settingService.Delete())
            {
                return this.NotFound();
            }

            return this.StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Copies the whole stream into one byte array in 16 KB chunks, looping until Read returns
        /// 0.
        /// </summary>
        private static byte[] ReadStream(Stream input)
        {
            var bufferSize = 16 * 1024;
            var buffer = new byte[bufferSize];
            using (var ms = new MemoryStream())
            {
                var read = 0;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
