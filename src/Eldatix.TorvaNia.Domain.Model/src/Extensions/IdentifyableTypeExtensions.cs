/*
 * Strips the schema prefix from a model's Id, using the compile-time type T rather than the
 * runtime type.
 */
namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class IdentifyableTypeExtensions
    {
        public static string GetIdWithoutSchema<T>(this T model) where T : class, IIdentifyableType
        {
            return model.Id.GetIdWithoutSchema<T>();
        }
    }
}
