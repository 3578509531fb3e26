/*
 * Base addresses for local named pipes, which clients and hosts extend with an instance or
 * endpoint id.
 */
namespace Eldatix.CD.Environment.Contracts
{
    public static class EndpointConstants
    {
        public const string EnvironmentServiceUri = "net.pipe://localhost/Eldatix.CD.Hosting/";
        public const string ModuleServiceUri = "net.pipe://localhost/Eldatix.CD.Hosting/Modules/";
    }
}
