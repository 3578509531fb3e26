/*
 * Holds one translation of an item for a culture code, and for authorization points at the related
 * Item through ItemId rather than its own Id.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public class ClientItemTranslation : ClientEntity, IAuthorizedViewEntity
    {
        public int? InternalId { get; set; }

        public DateTimeOffset? LastModified { get; set; }

        /// <summary>
        /// Explicit implementation that exposes the inherited ClientEntity Id through
        /// IAuthorizedViewEntity.
        /// </summary>
        string IAuthorizedViewEntity.Id => base.Id;

        public string ItemId { get; set; }

        public string CultureCode { get; set; }

        public string Translation { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };
        }
    }
}
