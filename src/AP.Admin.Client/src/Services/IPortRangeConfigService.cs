/*
 * Contract for reading the current port range configuration and writing changed ports to the
 * registry, config files and database. Each update takes old and new configurations except the
 * registry one. It also checks whether ports are free, apart from the excluded ones.
 */
using System.Collections.Generic;

using Eldatix.CD.Admin.Client.Modules.Common;

namespace Eldatix.CD.Admin.Client.Services
{
    public interface IPortRangeConfigService
    {
        PortRangeConfig GetCurrentPortRangeConfig();
        bool IsServerOrGatewayPortRegistered();
        void UpdatePortValuesInRegistry(PortRangeConfig config);
        void UpdatePortValuesInConfigFiles(PortRangeConfig oldConfig, PortRangeConfig newConfig);
        void UpdatePortValuesInDatabase(PortRangeConfig oldConfig, PortRangeConfig newConfig);

        bool CheckPortRangeAvailability(IEnumerable<int> ports, IEnumerable<int> excludedPorts);

    }
}
