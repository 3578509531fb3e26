/*
 * Polls a drawer board every half second until either the given drawer shows as open or no other
 * drawer shows as open, or until the timeout or a cancel. The result is returned through isOpened.
 */
using System.Linq;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    internal static class AhnoSmartLockExtensions
    {
        public static void WaitForDrawerStatus(this AhnoSmartLock ahno, short cabinetId, byte drawerBoardAddress,
            bool waitForOpened, int timeoutSecs, CancellationToken token, ref bool isOpened)
        {
            // Doubled because each pass sleeps 500 ms, so 60 seconds gives 120 passes.
            timeoutSecs *= 2;
            var opened = ahno.OpenedDrawers(cabinetId, drawerBoardAddress);
            // This initial value is what the caller sees if the wait times out or is cancelled. A
            // null status counts as not open.
            isOpened = waitForOpened ?
                opened?.Any(x => x == drawerBoardAddress) == true
                : opened?.Any(x => x != drawerBoardAddress) == true;

            for (; timeoutSecs > 0; timeoutSecs--)
            {
                opened = ahno.OpenedDrawers(cabinetId, drawerBoardAddress);
                if (!waitForOpened && opened != null && !opened.Any(x => x != drawerBoardAddress))
                {
                    isOpened = false;
                    break;
                }

                if (waitForOpened && opened != null && opened.Any(x => x == drawerBoardAddress))
                {
                    isOpened = true;
                    break;
                }

                // Cancel is checked after the status checks, so a status already reached on this
                // pass wins over the cancel.
                if (token.IsCancellationRequested)
                    break;

                Thread.Sleep(500);
            }
        }
    }
}
