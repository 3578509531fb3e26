/*
 * Turns a failed access check into a 403 Forbidden response carrying the forbidden message
 * resource. It throws it as HttpResponseException, which Web API returns as the response in place
 * of the action's result.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Eldatix.TorvaNia.Application.Properties;

namespace Eldatix.TorvaNia.Application.Security
{
    public static class RequestExtensions
    {
        public static void ThrowIfAuthorizationRequired(this HttpRequestMessage request, string action, params string[] resources)
        {
            // The action and all given resources go to a single CheckAccess call; a false result
            // stops the request.
            if (!request.CheckAccess(action, resources))
            {
                var response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(Resources.ForbiddenMessage)
                };
                
                throw new HttpResponseException(response);
            }
        }
    }
}
