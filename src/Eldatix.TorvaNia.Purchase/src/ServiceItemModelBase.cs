using System;

namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Represents service item model.
    /// </summary>
    public abstract class ServiceItemModelBase : OrderItemModelBase
    {
        /// <summary>
        /// Serial number of the item
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets a value specifing how many identical pieces were scrapped.
        /// </summary>
        public Int32? ScrappedQuantity { get; set; }

        /// <summary>
        /// Gets or sets a value specifing how many identical pieces were picked.
        /// </summary>
        public Int32? PickedQuantity { get; set; }
    }
}
