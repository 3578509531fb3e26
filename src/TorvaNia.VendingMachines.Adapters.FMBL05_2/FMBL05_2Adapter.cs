using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.VendingMachines;
using NORBETRA_L_05;

namespace TorvaNia.VendingMachines.Adapters.FMBL05_2
{
    /// <summary>
    /// NORBETRA-L-05-2 drawer cabinet on a serial port. A pick opens the drawers of its locations
    /// (each location is a position number, machine name included) and follows each by reading
    /// its state until it has been opened and closed again.
    /// </summary>
    public class FMBL05_2Adapter : SerialLockerAdapterBase
    {
        /// <summary>
        /// Limit for following all drawers of one pick together, counted from the start of
        /// following rather than per drawer.
        /// </summary>
        private const int DrawerTimeoutSeconds = 120;
        /// <summary>
        /// Wait for one drawer's state after startRead. One pass over n drawers can take up to n ×
        /// 3 s plus the 300 ms pause.
        /// </summary>
        private const int ReadTimeoutMilliseconds = 3000;

        private NORBETRA_L_05_02 _driver;
        /// <summary>
        /// Serializes driver calls between the pick thread and the background follower.
        /// </summary>
        private readonly object _sync = new object();

        protected override bool AllowDifferentPickLocations => true;

        protected override string OpenDriver(short comPortNo, string serialNo)
        {
            _driver = new NORBETRA_L_05_02(comPortNo, serialNo);
            return _driver.NowState;
        }

        protected override void CloseDriver() => _driver?.CloseSerial();

        protected override bool Open(PickOperationSettings operationSettings)
        {
            // One entry per distinct location, keeping the first. A repeated location would
            // otherwise be opened twice and have its events fired twice.
            var locations = operationSettings.PickLocations.GroupBy(x => x.Location).Select(x => x.First()).ToArray();
            var opened = new List<EventParams>();
            foreach (var location in locations)
            {
                var eventParams = CreateEventParams(location, operationSettings);
                lock (_sync)
                    _driver.OpenDrawer(location.Location);
                // On the first failure the pick stops here; drawers already opened are not
                // followed and get no finishing event.
                if (_driver.NowState.Contains("Error"))
                    return OpenFailed($"drawer '{location.Location}' not opened ({_driver.NowState})");
                FireEvent(EventType.LocationUnlocked, eventParams);
                opened.Add(eventParams);
            }

            // Open returns once every drawer is unlocked; opened, closed and final events come
            // from the follower.
            FollowInBackground(token => FollowDrawers(opened, token));
            return true;
        }

        /// <summary>
        /// A drawer reads true while it is out (open) and false when it is pushed in.
        /// </summary>
        private void FollowDrawers(List<EventParams> drawers, CancellationToken token)
        {
            var open = new HashSet<string>();
            var pending = drawers.ToList();
            var end = DateTime.UtcNow.AddSeconds(DrawerTimeoutSeconds);
            while (pending.Any() && !token.IsCancellationRequested && DateTime.UtcNow < end)
            {
                foreach (var drawer in pending.ToArray())
                {
                    var state = ReadDrawer(drawer.Location, token);
                    // A drawer must be seen open before a closed reading counts, so one never
                    // pulled out stays pending until timeout. A null reading changes nothing.
                    if (state == true && open.Add(drawer.Location))
                    {
                        FireEvent(EventType.LocationOpened, drawer);
                    }
                    else if (state == false && open.Contains(drawer.Location))
                    {
                        FireEvent(EventType.LocationClosed, drawer);
                        pending.Remove(drawer);
                    }
                }
                Thread.Sleep(300);
            }

            // Drawers still pending mean timeout or cancellation. The final event carries the
            // first drawer's parameters, so at least one drawer is required.
            FireEvent(pending.Any() ? EventType.Cancelled : EventType.PickManyFinished, drawers.First());
        }

        private bool? ReadDrawer(string positionNo, CancellationToken token)
        {
            lock (_sync)
            {
                // The lock is held for the whole wait, so no open or other read interleaves with
                // this request.
                _driver.startRead(positionNo);
                var end = DateTime.UtcNow.AddMilliseconds(ReadTimeoutMilliseconds);
                while (DateTime.UtcNow < end && !token.IsCancellationRequested)
                {
                    var states = _driver.PositionStateList;
                    if (states.TryGetValue(positionNo, out var isOpen))
                        return isOpen;
                    Thread.Sleep(50);
                }
                // No state for this position within 3 s, or cancellation was requested.
                return null;
            }
        }
    }
}
