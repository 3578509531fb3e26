namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Value added service of an item (the same fields as the purchase ValueAddedServices).
    /// </summary>
    public class ValueAddedServices
    {
        public string Code { get; set; }
        public string TypeCode { get; set; }
        public string Content { get; set; }
    }
}
