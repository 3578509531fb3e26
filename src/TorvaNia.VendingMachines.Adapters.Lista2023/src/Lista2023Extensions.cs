/*
 * Polls a Lista2023's opened-drawer list every 500 ms until a drawer reaches the wanted state, the
 * timeout passes or the token is cancelled. The result is written to a ref flag, and IsWaiting is
 * set for the duration.
 */
using System;
using System.Linq;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    internal static class Lista2023Extensions
    {
        public static void WaitForDrawerStatus(this Lista2023 lista, UInt32 drawerNo, bool forOpened, int timeoutSecs, CancellationToken token, ref bool isOpened)
        {
            lista.IsWaiting = true;
            // Doubling turns seconds into 500 ms polls, e.g. 60 becomes 120 polls. The initial
            // isOpened comes from one read; a null list counts as not opened.
            timeoutSecs *= 2; // decrease by 500ms

            var openedDrawers = lista.OpenedDrawers();
            isOpened = forOpened ? openedDrawers?.Any(x => x == drawerNo) ?? false : openedDrawers?.Any(x => x != drawerNo) ?? false;
            for (; timeoutSecs > 0; timeoutSecs--)
            {
                openedDrawers = lista.OpenedDrawers();

                // Waiting for closed succeeds once no drawer other than drawerNo is open; a null
                // list never ends the wait.
                if (!forOpened && openedDrawers != null && !openedDrawers.Any(x => x != drawerNo))
                {
                    isOpened = false;
                    break;
                }

                if (forOpened && openedDrawers != null && openedDrawers.Any(x => x == drawerNo))
                {
                    isOpened = true;
                    break;
                }

                if (token.IsCancellationRequested)
                {
                    break;
                }

                Thread.Sleep(500);
            }

            lista.IsWaiting = false;
        }
    }
}
