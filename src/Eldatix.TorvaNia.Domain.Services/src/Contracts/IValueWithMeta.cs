/*
 * A value with its display name, an optional required flag and error text.
 */
namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IValueWithMeta
    {
        string DisplayName { get; set; }
        object Value { get; set; }
        bool? Required { get; }

        string Error { get; set; }
    }
}
