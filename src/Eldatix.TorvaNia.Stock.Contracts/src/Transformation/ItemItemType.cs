/*
 * Converts a numeric item type to its text and back, with 1 mapping to Consumable and 2 to
 * Durable.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Transformation
{
    public class ItemItemType
    {
        /// <summary>
        /// Null input or any other number gives null, e.g. 3 returns null.
        /// </summary>
        public static string GetText(int? itemType)
        {
            if (itemType == null)
            {
                return null;
            }

            switch (itemType.Value)
            {
                case 1: return "Consumable";
                case 2: return "Durable";
                default: return null;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so durable returns null; empty or whitespace text
        /// also returns null.
        /// </summary>
        public static int? GetFromText(string itemTypeText)
        {
            if (string.IsNullOrWhiteSpace(itemTypeText))
            {
                return null;
            }

            switch (itemTypeText)
            {
                case "Consumable": return 1;
                case "Durable": return 2;
                default: return null;
            }
        }
    }
}
