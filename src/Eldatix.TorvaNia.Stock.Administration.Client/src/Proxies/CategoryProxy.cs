/*
 * Describes a category by id, name, path and parent id, all strings that may be null.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class CategoryProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string ParentId { get; set; }
    }
}
