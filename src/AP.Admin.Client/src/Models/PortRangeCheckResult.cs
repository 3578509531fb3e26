/*
 * Result of a port check: availability, the server and gateway port ranges, and which port type is
 * unavailable.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Admin.Client.Models
{
    public class PortRangeCheckResult
    {
        public bool IsAvailable { get; set; }

        public IEnumerable<int> ServerPortRange { get; set; }

        public IEnumerable<int> GatewayPortRange { get; set; }

        public PortType UnavailablePortType { get; set; }
    }
}
