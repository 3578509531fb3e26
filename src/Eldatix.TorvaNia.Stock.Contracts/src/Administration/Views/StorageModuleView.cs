/*
 * Storage module row with name, optional description, address, optional order, owning
 * StorageDeviceId and a count of its locations.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Type = Eldatix.TorvaNia.Stock.StorageModule;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using JetBrains.Annotations;

    public class StorageModuleView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// One entry, keyed by the module's own Id and the StorageModule type.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(this.Id, typeof (Type))
            };
        }

        public string Name { get; set; }

        /// <summary>
        /// Marked CanBeNull, so callers must handle a missing description.
        /// </summary>
        [CanBeNull]
        public string Description { get; set; }

        public string Address { get; set; }

        public int? Order { get; set; }

        public string StorageDeviceId { get; set; }

        public int LocationCount { get; set; }
    }
}
