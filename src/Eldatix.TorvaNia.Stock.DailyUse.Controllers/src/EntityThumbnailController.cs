/*
 * Returns the thumbnail image for an entity as raw bytes with its MIME type. Items without a
 * thumbnail get an embedded placeholder PNG, and other entity types get 204. Item thumbnails last
 * modified before a fixed breakpoint are replaced by the item's image from the item image service
 * when one exists; otherwise the thumbnail itself is sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class EntityThumbnailController : ApiController
    {
        #region Private read-only fields 
        
        private readonly IEntityThumbnailService _service;
        private readonly IItemImageService _itemImageService;

        /// <summary>
        /// Read once per process from the assembly's embedded resource, whose name is this
        /// controller's namespace plus .Images.placeholder.png.
        /// </summary>
        private static readonly byte[] defaultImageContent = ReadStream(
            typeof(EntityThumbnailController).Assembly.GetManifestResourceStream(
                typeof(EntityThumbnailController).Namespace + ".Images.placeholder.png"));

        private static readonly string defaultImageMimeType = "image/png";

        /// <summary>
        /// Item thumbnails last modified before this instant are served from the item image store
        /// instead.
        /// </summary>
        private static readonly DateTimeOffset SmallThumbnailsBreakpoint =
            new DateTimeOffset(2018, 8, 5, 0, 0, 0, TimeSpan.Zero);

        #endregion

        #region Constructors

        public EntityThumbnailController(IEntityThumbnailService service, IItemImageService itemImageService)
        {
            _service = service;
            _itemImageService = itemImageService;
        }

        #endregion

        #region Public methods

        [HttpGet]
        public async Task<IHttpActionResult> Get(string entityId, string entityType, CancellationToken token)
        {
            var entityThumbnail = await _service.GetAsync(entityId, entityType, token);

            // Only Item requests fall back to the placeholder, which is sent as 200 with
            // image/png.
            if (entityThumbnail == null && entityType == nameof(Item))
            {
                var placeholderImage = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(defaultImageContent)
                };

                placeholderImage.Content.Headers.ContentType = new MediaTypeHeaderValue(defaultImageMimeType);

                return ResponseMessage(placeholderImage);
            }

            if (entityThumbnail == null)
            {
                return StatusCode(HttpStatusCode.NoContent);
            }

            if (entityType == nameof(Item) &&
                entityThumbnail.LastModified < SmallThumbnailsBreakpoint)
            {
                // The item image query below runs synchronously without the token, so cancellation
                // is checked once before it starts.
                token.ThrowIfCancellationRequested();

                // Get image from ItemImage table
                var itemImage = _itemImageService.Get().SingleOrDefault(x => x.ItemId == entityId);

                // SingleOrDefault throws if more than one image has this item id; when there is
                // none, execution falls through to sending the stored thumbnail.
                if (itemImage != null)
                {
                    var imageResponse = new HttpResponseMessage(HttpStatusCode.OK)
                    {
                        Content = new ByteArrayContent(itemImage.Content)
                    };

                    imageResponse.Content.Headers.ContentType = new MediaTypeHeaderValue(itemImage.MimeType);

                    return ResponseMessage(imageResponse);
                }
            }

            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ByteArrayContent(entityThumbnail.Content)
            };

            response.Content.Headers.ContentType = new MediaTypeHeaderValue(entityThumbnail.MimeType);

            return ResponseMessage(response);
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Copies the stream into a byte array in 16 KB chunks until Read returns 0; for example, a
        /// 40 KB resource is read as 16, 16 and 8 KB.
        /// </summary>
        private static byte[] ReadStream(Stream input)
        {
            var buffer = new byte[16 * 1024];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        #endregion
    }
}
