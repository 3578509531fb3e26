namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    /// <summary>
    /// A value of an imported or exported row with its display name, whether it is required, its
    /// currency (for money values) and the error found for it.
    /// </summary>
    public class ValueWithMeta : IValueWithMeta
    {
        public string DisplayName { get; set; }

        public object Value { get; set; }

        public bool? Required { get; set; }

        public string Currency { get; set; }

        public string Error { get; set; }
    }
}
