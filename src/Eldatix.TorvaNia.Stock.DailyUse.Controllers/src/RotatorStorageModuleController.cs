/*
 * Read-only web API for rotator storage modules: a single module by module id, or the list of
 * modules for a storage device, both fetched from the module service using the request's device
 * id.
 */
using System.Web.Http;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class RotatorStorageModuleController : ApiController
    {
        private readonly IRotatorStorageModuleService _service;

        public RotatorStorageModuleController(IRotatorStorageModuleService service)
        {
            _service = service;
        }

        [HttpGet]
        public IHttpActionResult Get(string storageModuleId)
        {
            // A blank module id gets 400 with "StorageModuleDoesNotExist", not the
            // "MissingEntityId" that GetList returns for a blank device id.
            if (string.IsNullOrWhiteSpace(storageModuleId))
            {
                return BadRequest("StorageModuleDoesNotExist");
            }

            return Ok(_service.Get(storageModuleId, Request.GetDeviceId()));
        }

        public IHttpActionResult GetList(string storageDeviceId)
        {
            if (string.IsNullOrWhiteSpace(storageDeviceId))
            {
                return BadRequest("MissingEntityId");
            }

            return Ok(_service.GetList(storageDeviceId, Request.GetDeviceId()));
        }
    }
}
