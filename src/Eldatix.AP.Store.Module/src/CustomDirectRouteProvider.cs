/*
 * Makes attribute routing read route attributes with inheritance on, so derived controllers expose
 * the routes declared on base-class actions.
 */
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace Eldatix.AP.Store.Module
{
    public class CustomDirectRouteProvider : DefaultDirectRouteProvider
    {
        protected override IReadOnlyList<IDirectRouteFactory> GetActionRouteFactories(HttpActionDescriptor actionDescriptor)
            // inherit route attributes decorated on base class controller's actions
            => actionDescriptor.GetCustomAttributes<IDirectRouteFactory>(inherit: true);
    }
}
