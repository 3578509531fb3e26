namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Represents <see cref="ServiceListItem"/> changes model.
    /// </summary>
    public class ServiceListItemHistory : OrderItemHistoryBase
    {
        /// <summary>
        /// Changed item.
        /// </summary>
        public virtual ServiceListItem OrderItem { get; set; }
    }
}
