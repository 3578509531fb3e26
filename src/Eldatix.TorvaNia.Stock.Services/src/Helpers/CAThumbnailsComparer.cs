/*
 * Decides whether two cost allocation entries have matching thumbnails, comparing the thumbnails
 * stored for the two definition ids and falling back to the two level ids only when neither
 * definition has one.
 */
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    class CAThumbnailsComparer
    {
        public static bool HasEqualThumbnails(IEntityThumbnailRepository thumbnailRepository, string firstDefinitionId, string firstLevelId, string secDefinitionId, string secLevelId)
        {
            var imagesData = GetThumbnailsData(thumbnailRepository, "CostAllocationDefinition", new string[] { firstDefinitionId, secDefinitionId });
            // If any definition thumbnail exists, the levels are never compared, even when only
            // one definition has a thumbnail.
            if (imagesData == null || imagesData.Count() == 0)
            {
                imagesData = GetThumbnailsData(thumbnailRepository, "CostAllocationLevel", new string[] { firstLevelId, secLevelId });
                if (AreThumbnailsEqual(imagesData))
                    return true;
            }
            else if (AreThumbnailsEqual(imagesData))
            {
                return true;
            }

            return false;
        }

        private static byte[][] GetThumbnailsData(IEntityThumbnailRepository thumbnailRepository, string entityType, string[] ids)
        {
            var rows = thumbnailRepository.Get()
                .Where(x => x.EntityType == entityType && ids.Contains(x.EntityId))
                .ToArray();
            // Contents follow the order of ids; when both ids are the same, that entity's content
            // appears twice and so compares equal.
            return ids.SelectMany(id => rows.Where(r => r.EntityId == id))
                .Select(t => t.Content)
                .ToArray();
        }

        private static bool AreThumbnailsEqual(byte[][] thumbnails)
        {
            // True when there is nothing to compare or exactly two byte-identical thumbnails; a
            // single thumbnail, or more than two, gives false.
            if (thumbnails == null || thumbnails.Count() == 0 || (thumbnails.Count() == 2 && thumbnails[0].SequenceEqual(thumbnails[1])))
                return true;
            return false;
        }
    }
}
