/*
 * Holds the display name of the platform host service as a constant.
 */
using Eldatix.CD.Manager.Common.Helpers;

namespace Eldatix.CD.Manager.Common
{
    public class Constants
    {
        public const string PlatformHostServiceName = "CD Platform Host";
    }
}
