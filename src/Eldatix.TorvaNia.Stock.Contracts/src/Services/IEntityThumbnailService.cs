/*
 * Service for entity thumbnails identified by entity id and entity type. It fetches a thumbnail
 * synchronously or asynchronously with a cancellation token, and deletes, adds, or updates an
 * existing one by its id. It also offers add-or-update, and generates thumbnail bytes from a
 * stream and a file name.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IEntityThumbnailService : IEntityService<EntityThumbnail>, IManyEntitiesService<EntityThumbnail>
	{
		EntityThumbnail Get(string entityId, string entityType);

		Task<EntityThumbnail> GetAsync(string entityId, string entityType, CancellationToken token);

		bool Delete(string entityId, string entityType);

		EntityThumbnail AddOrUpdate(string entityId, string entityType, byte[] content);

		EntityThumbnail Add(string entityId, string entityType, byte[] content);
		
		EntityThumbnail Update(string entityId, string entityType, string existingId, byte[] content);
		
		byte[] GenerateThumbnail(Stream stream, string fileName);
	}
}
