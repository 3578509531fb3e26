/*
 * Turns invalid Web API model state into a plain-text 400 thrown as HttpResponseException. The
 * error text joins every binding and validation error.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.ModelBinding;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class ModelStateDictionaryExtensions
    {
        public static void ThrowIfNotValid(this ModelStateDictionary modelState)
        {
            if (!modelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(modelState.ToErrorString())
                });
            }
        }

        public static string ToErrorString(this ModelStateDictionary modelState)
        {
            // Collects errors from all entries and uses the exception message when ErrorMessage is
            // empty; e.g. "Name required" and an exception "Bad format" give "Name required, Bad
            // format".
            return string.Join(", ", modelState.Values.SelectMany(v => v.Errors)
                .Select(x => string.IsNullOrEmpty(x.ErrorMessage) ? x.Exception?.Message : x.ErrorMessage));
        }
    }
}
