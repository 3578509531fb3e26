namespace TorvaNia.VendingMachines.Adapters.AutoCrib.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public static class AutoCribExtensions
    {
        private const int DoorStatusPollMs = 1000;

        /// <summary>
        /// Next run of consecutive positions after lastPosition in a sorted array: {1,2,3,7,8} gives
        /// {1,2,3} after -1, {7,8} after 3 and an empty list after 8.
        /// </summary>
        public static List<int> GetNextPositionGroup(this int[] positions, int lastPosition)
        {
            var group = new List<int>();
            foreach (var position in positions.Where(x => x > lastPosition))
            {
                if (group.Count > 0 && position != group.Last() + 1)
                {
                    break;
                }
                group.Add(position);
            }
            return group;
        }

        /// <summary>
        /// Reads the front door status (RFDS) until a reply holds the code, the timeout (s) passes or
        /// the token is cancelled. The flag is inverted when the code arrives.
        /// </summary>
        public static void WaitForDoorStatus(this AutoCribTX750 machine, string code, int timeoutSeconds, CancellationToken token, ref bool flag)
        {
            WaitFor(() => { machine.RFDS(); return machine.Responses.CheckForCodes(code, 1); }, timeoutSeconds, token, ref flag);
        }

        /// <summary>
        /// Reads the door status (RDS) until a reply holds the code, the timeout (s) passes or the token
        /// is cancelled. The flag is inverted when the code arrives.
        /// </summary>
        public static void WaitForDoorStatus(this AutoCribVX1000 machine, string code, int timeoutSeconds, CancellationToken token, ref bool flag)
        {
            WaitFor(() => { machine.RDS(); return machine.Responses.CheckForCodes(new[] { code }); }, timeoutSeconds, token, ref flag);
        }

        /// <summary>
        /// Reads the door status of the box (RDS address) until a reply holds the code, the timeout (s)
        /// passes or the token is cancelled. The flag is inverted when the code arrives.
        /// </summary>
        public static void WaitForDoorStatus(this AutoCribAutoLockerFX machine, string address, string code, int timeoutSeconds, CancellationToken token, ref bool flag)
        {
            WaitFor(() => { machine.RDS(address); return machine.Responses.CheckForCodes(new[] { code }); }, timeoutSeconds, token, ref flag);
        }

        private static void WaitFor(Func<bool> isReached, int timeoutSeconds, CancellationToken token, ref bool flag)
        {
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!token.IsCancellationRequested)
            {
                if (isReached())
                {
                    flag = !flag;
                    return;
                }

                if (DateTime.UtcNow >= until || token.WaitHandle.WaitOne(DoorStatusPollMs))
                {
                    return;
                }
            }
        }
    }
}
