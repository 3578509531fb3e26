/*
 * Holds one custom field's id, name and value, all as strings.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ItemCustomFieldInfoProxy
    {
        public string CustomFieldId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
