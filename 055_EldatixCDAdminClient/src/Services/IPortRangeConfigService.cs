using System.Collections.Generic;

using Eldatix.CD.Admin.Client.Modules.Common;

namespace Eldatix.CD.Admin.Client.Services
{
    public interface IPortRangeConfigService
    {
        AdveonPortsConfig GetCurrentPortRangeConfig();
        bool IsServerOrGatewayPortRegistered();
        void UpdatePortValuesInRegistry(AdveonPortsConfig config);
        /// <summary>
        /// Updating config files and the database needs both the old and the new ports. The
        /// registry update takes only the new ones.
        /// </summary>
        void UpdatePortValuesInConfigFiles(AdveonPortsConfig oldConfig, AdveonPortsConfig newConfig);
        void UpdatePortValuesInDatabase(AdveonPortsConfig oldConfig, AdveonPortsConfig newConfig);

        bool CheckPortRangeAvailability(IEnumerable<int> ports, IEnumerable<int> excludedPorts);

    }
}
