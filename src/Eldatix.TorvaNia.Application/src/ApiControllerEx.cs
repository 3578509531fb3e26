/*
 * Gives Web API controllers a BadRequest overload that returns the response message built from an
 * entity validation result.
 */
using System.Web.Http;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Application
{
    public class ApiControllerEx : ApiController
    {
        protected IHttpActionResult BadRequest(EntityValidationResult validationResult)
        {
            return ResponseMessage(validationResult.GetResponseMessageFromValidationResult());
        }
    }
}
