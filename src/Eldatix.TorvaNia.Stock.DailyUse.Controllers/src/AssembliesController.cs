/*
 * Exposes assembly-picking endpoints that forward each request to the assembly,
 * assembly-validation or item-relation service, passing the calling device's id read from the
 * request. CreateListForPick returns pick locations with a new transaction id, while PickFromList
 * and PickAssembly read a TransactionId from their request bodies. Failures come back as 400:
 * ValidateCreate and PickFromList on model-binding errors, and PickAssembly on a critical
 * validation result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Net.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class AssembliesController : ApiController
    {
        private readonly IAssemblyService _assemblyService;
        private readonly IAssemblyValidationService _assemblyValidationService;
        private readonly IDailyUseItemRelationService _itemRelationService;

        public AssembliesController(IAssemblyService assemblyService, IAssemblyValidationService assemblyValidationService, IDailyUseItemRelationService itemRelationService)
        {
            _assemblyService = assemblyService;
            _assemblyValidationService = assemblyValidationService;
            _itemRelationService = itemRelationService;
        }

        [HttpGet]
        public IHttpActionResult ValidateCreate([FromUri]string itemId)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var validationResult = _assemblyValidationService.ValidateBeforeCreate(itemId, new AuthenticationInfo { DeviceId = Request.GetDeviceId()});
            // A null Messages collection becomes an empty array, so the client always receives an
            // array of message keys rather than null.
            return Ok(validationResult.Messages?.Select(x => x.MessageKey).ToArray() ?? new string[] {});
        }

        [HttpGet]
        public IHttpActionResult AssemblyItemsForPick([FromUri]string assemblyId)
        {
            // Casting null to string[] gives the argument a static type, so overload resolution
            // binds to the method that takes a string array.
            return Ok(_itemRelationService.GetAssemblyItemsForPick(assemblyId, (string[])null, GetAuthenticationInfo()));
        }

        [HttpPost]
        public IHttpActionResult CreateListForPick([FromBody]IEnumerable<ItemRelationAvailableForPickView> itemPicks)
        {
            // There is no ModelState check here, so the posted picks go straight to the service.
            var itemLocations = _assemblyService.CreateListForPick(Request.GetDeviceId(), itemPicks);
            // The transaction id is a new GUID on every call, so repeating this request with the
            // same picks gives a different id.
            return Ok(new LocationsListView<ItemLocationForPickView>
            {
                ItemLocations = itemLocations,
                TransactionId = GetTransactionId()
            });
        }

        [HttpPost]
        public IHttpActionResult PickFromList([FromBody]AssemblyPickItemsView pickView)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            _assemblyService.PickFromList(pickView.Entities, pickView.TransactionId, pickView.DataContext, Request.GetDeviceId());

            return Ok(pickView.Entities);
        }

        [HttpPost]
        public IHttpActionResult PickAssembly([FromBody] AssemblyPickView pickView)
        {
            var validationResult = _assemblyValidationService.ValidateBeforePickAssembly(pickView.Entity);

            // Only a critical result stops the request, answering 400 with the result's text as
            // the body; non-critical messages are discarded and the pick goes ahead.
            if (validationResult.IsCritical)
                throw new HttpResponseException(new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest) {Content = new StringContent(validationResult.ToString()) });

            return Ok(_assemblyService.PickAssembly(pickView.Entity, pickView.TransactionId, Request.GetDeviceId(), pickView.PickListId));
        }

        [HttpGet]
        public IHttpActionResult Get([FromUri] string id)
        {
            var result = _assemblyService.Get(id, Request.GetDeviceId());

            return Ok(result);
        }

        private string GetTransactionId()
        {
            // Uses the default GUID format of 32 hex digits in 8-4-4-4-12 groups, which is 36
            // characters in all.
            return Guid.NewGuid().ToString();
        }

        private AuthenticationInfo GetAuthenticationInfo()
        {
            // Only DeviceId is set; ValidateCreate builds the same object inline.
            return new AuthenticationInfo { DeviceId = Request.GetDeviceId()};
        }
    }
}
