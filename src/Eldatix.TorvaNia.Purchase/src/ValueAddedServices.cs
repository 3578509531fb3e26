namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Value added service
    /// </summary>
    public class ValueAddedServices
    {
        /// <summary>
        /// Gets or sets value added service code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets value added service type code.
        /// </summary>
        public string TypeCode { get; set; }

        /// <summary>
        /// Gets or sets value added service content.
        /// </summary>
        public string Content { get; set; }
    }
}
