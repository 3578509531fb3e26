/*
 * Stores thumbnails for entities, looked up by entity id and entity type, and gives new records a
 * GUID id when they arrive without one. Reads and deletes work on the single thumbnail matching an
 * id/type pair. The content-producing members throw NotSupportedException unless a subclass
 * overrides them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
	public class EntityThumbnailService : StockEntityService<EntityThumbnail>, IEntityThumbnailService
	{
		public EntityThumbnailService(IEntityThumbnailRepository repository, ObjectCopier copier) : base(repository, copier)
		{
		}

		public override void Add(EntityThumbnail item)
		{
			OnAddMany(new[] {item});
			base.Add(item);
		}

		public override void AddMany(IReadOnlyCollection<EntityThumbnail> entities)
		{
			OnAddMany(entities);
			base.AddMany(entities);
		}

		private void OnAddMany(IReadOnlyCollection<EntityThumbnail> entities)
		{
			// Only empty ids are replaced; an id that is already set is kept as given.
			void Add(EntityThumbnail item)
			{
				if (string.IsNullOrEmpty(item.Id))
				{
					item.Id = Guid.NewGuid().ToString();
				}
			}

			if (entities?.Any() != true)
			{
				return;
			}

			foreach (var x in entities)
			{
				Add(x);
			}
		}

		public virtual byte[] GenerateThumbnail(Stream stream, string fileName)
		{
			throw new NotSupportedException();
		}

		public EntityThumbnail Get(string entityId, string entityType)
		{
			// SingleOrDefault throws if more than one thumbnail matches the same entity id and
			// type.
			var thumbnail = Repository.Get().SingleOrDefault(x => x.EntityId == entityId && x.EntityType == entityType);
			if ((thumbnail != null) && string.IsNullOrEmpty(thumbnail.MimeType))
			{
				// A thumbnail stored without a MimeType is returned as PNG.
				thumbnail.MimeType = "image/png";
			}

			return thumbnail;
		}

		public Task<EntityThumbnail> GetAsync(string entityId, string entityType, CancellationToken token)
		{
			// Cancellation is checked once; the lookup itself then runs synchronously.
			token.ThrowIfCancellationRequested();
			return Task.FromResult(Get(entityId, entityType));
		}

		public bool Delete(string entityId, string entityType)
		{
			var thumbnail = Get(entityId, entityType);
			// Returns false when no thumbnail exists for the pair, without calling the repository
			// delete.
			return thumbnail != null && Repository.Delete(thumbnail.Id);
		}

		public virtual EntityThumbnail Add(string entityId, string entityType, byte[] content)
		{
			throw new NotSupportedException();
		}

		public virtual EntityThumbnail Update(string entityId, string entityType, string existingId, byte[] content)
		{
			throw new NotSupportedException();
		}

		public virtual EntityThumbnail AddOrUpdate(string entityId, string entityType, byte[] content)
		{
			throw new NotSupportedException();
		}
	}
}
