namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Represents <see cref="ServiceListItem"/> translation model.
    /// </summary>
    public class ServiceItemTranslation : OrderItemTranslationBase
    {
        /// <summary>
        /// Order item.
        /// </summary>
        public virtual ServiceListItem OrderItem { get; set; } 
    }
}
