/*
 * Pairs an item id with a flag saying whether that item is an assembly.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class AssemblyItemProxy
    {
        public string Id { get; set; }
        public bool IsAssembly { get; set; }
    }
}
