/*
 * Holds one fixed string constant used as the support user id.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    public sealed class ExternalAccess
    {
        public const string SupportUserId = "AccessControl.User.Support";
    }
}
