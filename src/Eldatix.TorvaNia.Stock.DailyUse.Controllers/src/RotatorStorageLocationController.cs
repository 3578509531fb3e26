/*
 * Exposes web API actions to list, add, update, bulk-add and delete rotator storage locations,
 * passing each request on to a storage location service with the device id taken from the request.
 * Every write action first runs CheckModel, which checks the integration privilege, then the
 * privilege for the named operation, then (unless told not to) model-state validity, throwing 403
 * or 400 before anything else happens. After that, the validation service's result is checked, and
 * a critical result stops the request with 400 before the service is called. Post, Put and
 * SaveMany report failures by throwing HttpResponseException, while Delete returns BadRequest or
 * NotFound results instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class RotatorStorageLocationController : ApiController
    {
        private readonly IRotatorStorageLocationService _service;
        private readonly IRotatorStorageLocationValidationService _validationService;

        public RotatorStorageLocationController(IRotatorStorageLocationService service, IRotatorStorageLocationValidationService validationService)
        {
            _service = service;
            _validationService = validationService;
        }

        /// <summary>
        /// A null, empty or whitespace-only module id gets 400 with "MissingEntityId" and the
        /// service is not called; otherwise the service's list is returned as 200.
        /// </summary>
        public IHttpActionResult GetList(string storageModuleId)
        {
            if (string.IsNullOrWhiteSpace(storageModuleId))
            {
                return BadRequest("MissingEntityId");
            }

            return Ok(_service.GetList(storageModuleId, Request.GetDeviceId()));
        }

        /// <summary>
        /// Runs access and model checks, validates as an Add, and only if the result is not
        /// critical returns the service's Add result as 200.
        /// </summary>
        public IHttpActionResult Post(RotatorStorageLocationView entity)
        {
            CheckModel("Post");

            var validationResult = _validationService.OnValidateBeforeAddOrUpdate(entity, Operation.Add, Request.GetDeviceId());

            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });
            }

            return Ok(_service.Add(entity, Request.GetDeviceId()));
        }

        /// <summary>
        /// Same path as Post, but validates as an Update and calls the service's Update.
        /// </summary>
        public IHttpActionResult Put(RotatorStorageLocationView entity)
        {
            CheckModel("Put");

            var validationResult = _validationService.OnValidateBeforeAddOrUpdate(entity, Operation.Update, Request.GetDeviceId());

            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });
            }

            return Ok(_service.Update(entity, Request.GetDeviceId()));
        }

        [HttpPost]
        public IHttpActionResult SaveMany([FromBody]IEnumerable<RotatorStorageLocationView> entities)
        {
            CheckModel("Post");

            var result = new List<RotatorStorageLocationView>();

            // Every entity is validated before any is added. When a critical result throws, no
            // entity in the list has been passed to Add.
            foreach (var entity in entities)
            {
                var validationResult = _validationService.OnValidateBeforeAddOrUpdate(entity, Operation.Add, Request.GetDeviceId());

                if (validationResult.IsCritical)
                {
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    {
                        Content = new StringContent(validationResult.ToString())
                    });
                }
            }

            // The input sequence is walked a second time here, and each entity is added in order;
            // the array that comes back keeps the order of the input.
            foreach (var entity in entities)
            {
                result.Add(_service.Add(entity, Request.GetDeviceId()));
            }

            return Ok(result.ToArray());
        }

        [HttpDelete]
        public IHttpActionResult Delete(string id)
        {
            // The model-state check is skipped because the only input is the id, so only the two
            // privilege checks apply.
            CheckModel("Delete", false);

            var validationResult = _validationService.OnValidateBeforeDelete(id);

            if (validationResult.IsCritical)
            {
                // Unlike the other write actions, a critical delete validation is returned as a
                // 400 result instead of being thrown.
                return BadRequest(validationResult.ToString());
            }

            // A false result from the service's Delete is turned into 404; a true result gives 204
            // with no body.
            if (!_service.Delete(id, Request.GetDeviceId()))
            {
                return NotFound();
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// The order is fixed: the integration-API privilege is checked first, then the operation
        /// privilege, both against the StockLocation type name as the resource, and model state
        /// last, so a caller lacking rights always gets 403 even when the body is invalid.
        /// </summary>
        private void CheckModel(string operation, bool checkModelState = true)
        {
            if (!Request.CheckAccess(PrivilegeCode.IntegrationApi.ToString(), typeof(StockLocation).Name))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(HttpStatusCode.Forbidden.ToString())
                });
            }

            if (!Request.CheckAccess(operation, typeof(StockLocation).Name))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(HttpStatusCode.Forbidden.ToString())
                });
            }

            if (checkModelState && !ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(string.Join(", ", ModelState.Values.SelectMany(v => v.Errors).Select(x => x.ErrorMessage)))
                });
            }
        }
    }
}
