/*
 * Adds its own Id and the field Name to the inherited item, field and value triple.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ItemCustomFieldValueProxy : ItemCustomFieldValueBaseProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
