/*
 * Sealed holder for a category's identifier and name, both strings.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class CategoryView
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
