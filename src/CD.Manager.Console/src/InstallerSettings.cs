/*
 * Holds two setting lists read from JSON; a list stays null when its property is absent.
 */
using System.Collections.Generic;
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.CD.Manager.Console
{
    class InstallerSettings
    {
        public IList<Setting> DiscoveryRegistrations { get; set; }
        public IList<Setting> Settings { get; set; }
    }
}
