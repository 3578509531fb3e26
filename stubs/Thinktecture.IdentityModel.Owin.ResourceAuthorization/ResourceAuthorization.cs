// Stand-in for the Thinktecture.IdentityModel.Owin.ResourceAuthorization packages (not the real library).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin;
using Thinktecture.IdentityModel.Owin.ResourceAuthorization;

namespace Thinktecture.IdentityModel.Owin.ResourceAuthorization
{
    public interface IResourceAuthorizationManager
    {
        Task<bool> CheckAccessAsync(ResourceAuthorizationContext context);
    }

    /// <summary>
    /// Who asks (Principal), for what action and on which resources; action and resources are
    /// "name" claims in the order given.
    /// </summary>
    public class ResourceAuthorizationContext
    {
        public ResourceAuthorizationContext(ClaimsPrincipal principal, IEnumerable<Claim> action, IEnumerable<Claim> resource)
        {
            Principal = principal;
            Action = action.ToArray();
            Resource = resource.ToArray();
        }

        public ResourceAuthorizationContext(ClaimsPrincipal principal, string action, params string[] resources)
            : this(principal, new[] { new Claim("name", action) }, resources.Select(x => new Claim("name", x)))
        {
        }

        public ClaimsPrincipal Principal { get; }

        public IEnumerable<Claim> Action { get; }

        public IEnumerable<Claim> Resource { get; }
    }

    public static class ResourceAuthorizationOwinExtensions
    {
        public const string ManagerKey = "idm:resourceAuthorizationManager";

        /// <summary>
        /// False when no manager was registered in the pipeline.
        /// </summary>
        public static Task<bool> CheckAccessAsync(this IOwinContext context, ResourceAuthorizationContext authorizationContext)
        {
            var manager = context?.Get<IResourceAuthorizationManager>(ManagerKey);
            return manager == null ? Task.FromResult(false) : manager.CheckAccessAsync(authorizationContext);
        }
    }
}

namespace Owin
{
    public static class ResourceAuthorizationManagerExtensions
    {
        public static IAppBuilder UseResourceAuthorization(this IAppBuilder app, IResourceAuthorizationManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }

            return app.Use((context, next) =>
            {
                context.Set(ResourceAuthorizationOwinExtensions.ManagerKey, manager);
                return next();
            });
        }
    }
}

namespace System.Net.Http
{
    public static class HttpRequestMessageExtensions
    {
        public static Task<bool> CheckAccessAsync(this HttpRequestMessage request, string action, params string[] resources)
        {
            var principal = request.GetRequestContext()?.Principal as ClaimsPrincipal
                            ?? Thread.CurrentPrincipal as ClaimsPrincipal
                            ?? new ClaimsPrincipal(new ClaimsIdentity());
            return request.GetOwinContext().CheckAccessAsync(new ResourceAuthorizationContext(principal, action, resources));
        }

        public static bool CheckAccess(this HttpRequestMessage request, string action, params string[] resources)
        {
            return Task.Run(() => request.CheckAccessAsync(action, resources)).GetAwaiter().GetResult();
        }
    }
}
