/*
 * Treats 200 through 299 inclusive as success, so 204 passes and 301 does not.
 */
using System.Net;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class HttpStatusCodeExtensions
    {
        public static bool IsSuccessStatusCode(this HttpStatusCode statusCode)
        {
            return (int)statusCode >= 200 && (int)statusCode <= 299;
        }
    }
}
