/*
 * Label strings for the three kinds of secret: master key, customer secret and API key.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models
{
    internal static class SecretType
    {
        public const string MasterKey = "master key";
        public const string CustomerSecret = "customer secret";
        public const string ApiKey = "customer api key";
    }
}
