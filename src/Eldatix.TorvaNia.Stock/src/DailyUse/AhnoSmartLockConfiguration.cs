/*
 * Parses a JSON drawer layout into a list of drawers, each with a cabinet, a position and latch
 * bytes. Any parse failure is rethrown as one generic exception that wraps the original.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class AhnoSmartLockConfiguration
    {
        public List<AhnoDrawer> Drawers { get; set; }
        

        public static AhnoSmartLockConfiguration Deserialize(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<AhnoSmartLockConfiguration>(content);
            }
            catch (Exception exc)
            {
                throw new Exception("Error parsing Ahno Smart Lock vending machine locations.", exc);
            }            
        }

        public class AhnoDrawer
        {
            public byte CabinetId { get; set; }

            public byte Position { get; set; } 

            /// <summary>
            /// Empty by default, so a drawer whose JSON omits latches gets no latches rather than
            /// null.
            /// </summary>
            public byte[] Latches { get; set; } = Array.Empty<byte>();
        }
    }
}
