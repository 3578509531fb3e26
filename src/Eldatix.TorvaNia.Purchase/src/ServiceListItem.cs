using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Represents service item model.
    /// </summary>
    public class ServiceListItem : ServiceItemModelBase
    {
        /// <summary>
        /// Service ite type (CALL, PRODUCT, SPAREPART).
        /// </summary>
        public ServiceType? Type { get; set; }

        /// <summary>
        /// Gets or sets linked order for this item.
        /// </summary>
        public virtual Order Order { get; set; }

        /// <summary>
        /// Service list item history.
        /// </summary>
        public virtual ICollection<ServiceListItemHistory> ServiceListItemHistories { get; set; }

        /// <summary>
        /// Gets or sets item translations.
        /// </summary>
        public virtual ICollection<ServiceItemTranslation> Translations { get; set; }

        /// <summary>
        /// Gets or sets line number of the item inside received order
        /// </summary>
        public int? LineNumber { get; set; }
    }
}
