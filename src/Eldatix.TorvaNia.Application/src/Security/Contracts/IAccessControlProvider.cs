using System.Security.Principal;

namespace Eldatix.TorvaNia.Application.Security.Contracts
{
    /// <summary>
    /// Decides whether a principal may run an action on a resource (implemented by
    /// AccessControlProvider and CustomerAccessControlProvider).
    /// </summary>
    public interface IAccessControlProvider
    {
        bool CheckAccess(IPrincipal principal, string resource, string action, string id);

        /// <summary>
        /// The provider to ask, reloaded first when its data changed.
        /// </summary>
        IAccessControlProvider ReloadIfRequired();
    }
}
