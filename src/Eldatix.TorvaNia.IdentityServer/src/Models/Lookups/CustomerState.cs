/*
 * Customer lifecycle stage. Demo is 0 and therefore the default.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    public enum CustomerState
    {
        Demo,
        Transitioning,
        Live,
    }
}
