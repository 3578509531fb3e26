/*
 * Supplies the fixed 100 ms pause used around status polling.
 */
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public static class ASK200Sync
    {
        public static void WaitMin()
        {
            Thread.Sleep(100);
        }
    }
}
