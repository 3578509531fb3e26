using System;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Security;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure
{
    /// <summary>
    /// Stand-in for the Coges key reader's driver (a device on HardwareSettings.CogesComPort): no
    /// driver ships with the program, so no adapter can be handed out and the listening service
    /// goes on without Coges keys.
    /// </summary>
    public static class CogesKeyAdapter
    {
        public static ISecurityKeyAdapter GetAdapter()
        {
            throw new NotSupportedException($"No Coges key reader driver is installed (port '{HardwareSettings.Instance.CogesComPort}').");
        }
    }
}
