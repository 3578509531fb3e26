/*
 * Distinguishes the two site kinds: daily use and administration.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers
{
    public enum SiteType
    {
        DailyUse,
        Admininstration
    }
}
