/*
 * Holds one custom field value for an item as item id, field id and string value.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ItemCustomFieldValueBaseProxy
    {
        public string ItemId { get; set; }
        public string CustomFieldId { get; set; }
        public string Value { get; set; }
    }
}
