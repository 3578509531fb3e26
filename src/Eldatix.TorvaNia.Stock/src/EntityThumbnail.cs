/*
 * Stores thumbnail bytes and their MIME type, tied to another entity by its id and type name.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class EntityThumbnail : Entity
    {
        public string EntityId { get; set; }

        public string EntityType { get; set; }

        public string MimeType { get; set; }

        public byte[] Content { get; set; }
    }
}
