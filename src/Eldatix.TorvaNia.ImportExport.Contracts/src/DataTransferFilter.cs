/*
 * Holds the selection used by DataTransferContextBase: each item names an entity and its chosen
 * attributes, and null or empty Items selects every entity.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public sealed class DataTransferFilter
    {
        public DataTransferFilterItem[] Items { get; set; }

        public static DataTransferFilter Empty 
        {
            // Each access returns a new instance with Items null.
            get { return new DataTransferFilter(); }
        }
    }

    public sealed class DataTransferFilterAttribute
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }
    }

    public sealed class DataTransferFilterItem
    {
        public string Entity { get; set; }

        public string DisplayName { get; set; }

        public DataTransferFilterAttribute[] Attributes { get; set; }
    }
}
