/*
 * Holds one group name read by AccessDb.GetShelfList.
 */
namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class Ask200Shelf
    {
        public string Name { get; set; }
    }
}
