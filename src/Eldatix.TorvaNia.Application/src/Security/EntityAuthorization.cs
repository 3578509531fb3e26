/*
 * Implements the resource authorization manager by passing the principal, the first resource, an
 * optional second resource and the single action to the access control provider. The provider is
 * reloaded first if it needs it.
 */
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Thinktecture.IdentityModel.Owin.ResourceAuthorization;

namespace Eldatix.TorvaNia.Application.Security
{
    public class EntityAuthorization : IResourceAuthorizationManager
    {
        private readonly IAccessControlProvider _aclProvider;

        public EntityAuthorization(IAccessControlProvider aclProvider)
        {
            _aclProvider = aclProvider;
        }

        public Task<bool> CheckAccessAsync(ResourceAuthorizationContext context)
        {
            // Exactly one action and at least one resource are expected, with at most two
            // resources; other shapes make Single, First or SingleOrDefault throw.
            var action = context.Action.Single().Value;

            var resource = context.Resource.First().Value;

            var subResource = context.Resource.Skip(1).SingleOrDefault()?.Value;

            var authorize = _aclProvider.ReloadIfRequired().CheckAccess(context.Principal, resource, action, subResource);

            return Task.FromResult(authorize);
        }
    }
}
