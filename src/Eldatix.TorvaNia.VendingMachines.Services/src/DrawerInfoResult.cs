using Newtonsoft.Json;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// A drawer rescan result in the shape the smart-lock adapter writes, {"_drawers":[...]}.
    /// </summary>
    internal class DrawerInfoResult<T>
    {
        public DrawerInfoResult(T drawers)
        {
            Drawers = drawers;
        }

        [JsonProperty("_drawers")]
        public T Drawers { get; }
    }
}
