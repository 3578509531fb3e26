/*
 * Holds a gateway's name, its version string and its group name.
 */
using System;

namespace Eldatix.CD.Admin.Client.Models
{
    internal class GatewayInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string CamGroupName { get; set; }
    }
}
