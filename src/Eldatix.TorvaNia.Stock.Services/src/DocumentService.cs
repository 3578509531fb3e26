/*
 * Manages stored documents on top of the shared stock entity service, adding id assignment on
 * insert and keeping item images in step with the document store. Inserts fill empty ids or "#ID#"
 * markers from ids fetched from the repository before the base insert. Updates read the stored
 * document type first; when a document moves into or out of the Image type, the stream service
 * refreshes that item's images. Deletes remove each record and, when it has a reference, its
 * stream, then the images of every deleted Image document's item.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services
{
	public class DocumentService : StockEntityService<Document>, IDocumentService
    {
	    private readonly IDocumentStreamService _streamService;

		public DocumentService(IDocumentRepository repository, IDocumentStreamService streamService, ObjectCopier copier) : base(repository, copier)
        {
	        _streamService = streamService;
        }

		/// <summary>
		/// Ids are assigned before the base insert so the stored record already carries its final
		/// id.
		/// </summary>
		public override void Add(Document item)
		{
			OnAddMany(new[] {item});
			base.Add(item);
		}

		public override void AddMany(IReadOnlyCollection<Document> entities)
		{
			OnAddMany(entities);
			base.AddMany(entities);
		}

		private void OnAddMany(IReadOnlyCollection<Document> entities)
		{
			if (entities?.Any() != true)
			{
				return;
			}

			// One id is fetched per entity up front, and entities that already have a plain id
			// leave theirs unused. Example: ids null, "Doc-#ID#" and "X1" become id1, "Doc-id2"
			// and "X1".
			var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));

			void Add(Document item)
			{
				if (string.IsNullOrEmpty(item.Id))
				{
					item.Id = idsQueue.Dequeue();
				}
				else if (item.Id.Contains("#ID#"))
				{
					item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
				}
			}

			foreach (var x in entities)
			{
				Add(x);
			}
		}

		public override bool Update(Document item, string id)
		{
			// The stored type must be read before base.Update overwrites it. A change from a
			// non-image type to Image, or from Image to anything else, triggers an image refresh
			// for the item; a change between two non-image types does not.
			var oldDocumentType = Repository.Get(id).DocumentType;
			var result = base.Update(item, id);

			if (item.DocumentType != oldDocumentType)
			{
				if (oldDocumentType == DocumentType.Image || item.DocumentType == DocumentType.Image)
				{
					_streamService.UpdateItemImagesAsync(item.ItemId).Wait();
				}
			}

			return result;
		}

		public override void UpdateMany(IReadOnlyCollection<Document> entities)
		{
			// The cache of stored types is read before the base update, and item images are
			// refreshed after it.
			OnUpdateMany(entities);
		}

		private void OnUpdateMany(IReadOnlyCollection<Document> entities)
		{
			if (entities?.Any() != true)
			{
				base.UpdateMany(entities);
				return;
			}

			var ids = new HashSet<string>(entities.Select(x => x.Id));

			// Snapshot of the stored type per incoming id, taken before the base update so each
			// entity's old and new types can be compared afterwards.
			var documentCache = Repository.Get().Filter(ids, x => ids.Contains(x.Id)).Select(x => new
			{
				x.Id,
				x.DocumentType
			}).ToDictionary(x => x.Id, x => x);

			base.UpdateMany(entities);

			foreach (var item in entities)
			{
				var cache = documentCache[item.Id];

				if (item.DocumentType != cache.DocumentType)
				{
					if (cache.DocumentType == DocumentType.Image || item.DocumentType == DocumentType.Image)
					{
						_streamService.UpdateItemImagesAsync(item.ItemId).Wait();
					}
				}
			}
		}

		public override bool Delete(string id)
		{
			var document = Repository.Get(id);
			if (document == null) return false;
			return OnDeleteMany(new[] { document });
		}

		public override void DeleteMany(IReadOnlyCollection<Document> entities)
		{
			OnDeleteMany(entities);
		}

		private bool OnDeleteMany(IReadOnlyCollection<Document> entities)
		{
			if (entities?.Any() != true)
			{
				return true;
			}

			var result = true;

			foreach (var document in entities)
			{
				// DeleteDocument is evaluated first so every document is attempted even after an
				// earlier failure, while the result stays false once any delete has failed.
				result = DeleteDocument(document) && result;
			}

			_streamService.DeleteItemImagesMany(entities.Where(x => x.DocumentType == DocumentType.Image).Select(x => x.ItemId).ToArray());

			return result;
		}

		private bool DeleteDocument(Document document)
		{
			// The stream is removed only when the record delete succeeded and the document's
			// reference type is not None.
			return base.Delete(document) && (document.ReferenceType == ReferenceType.None || _streamService.Delete(document.Id));
		}
	}
}
