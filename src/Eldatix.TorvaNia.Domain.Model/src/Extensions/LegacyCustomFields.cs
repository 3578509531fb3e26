/*
 * Fixed ids of the legacy item and stock custom fields, plus the dictionary keys that
 * CustomFieldsExtensions produces for the item fields.
 */
namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public class LegacyCustomFields
    {
        public const string ItemCustomField1 = "1";
        public const string ItemCustomField2 = "2";
        public const string ItemCustomField3 = "3";

        public const string StockCustomField1 = "4";
        public const string StockCustomField2 = "5";
        public const string StockCustomField3 = "6";

        /// <summary>
        /// Each one equals CustomField(id) for the matching item id, for example CustomField("1").
        /// </summary>
        public const string ItemCustomField1Name = "CustomField1";
        public const string ItemCustomField2Name = "CustomField2";
        public const string ItemCustomField3Name = "CustomField3";
    }
}
