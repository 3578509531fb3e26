/*
 * Treats NorteTor and LantarioAsk600TbX as the Lantario family, checked either on the enum or on
 * its int value.
 */
namespace Eldatix.TorvaNia.VendingMachines.Services.Extensions
{
    public static class AdapterTypeExtensions
    {
        public static bool IsLantarioType(this AdapterType adapterType)
        {
            return adapterType == AdapterType.NorteTor ||
                   adapterType == AdapterType.LantarioAsk600TbX;
        }
        
        /// <summary>
        /// Compares raw integers, so an int outside the enum simply yields false.
        /// </summary>
        public static bool IsLantarioType(this int adapterType)
        {
            return adapterType == ((int)AdapterType.NorteTor) ||
                   adapterType == ((int)AdapterType.LantarioAsk600TbX);
        }
    }
}
