/*
 * Handles daily-use item device assignments as quantity preferences. Updates require the device
 * item quantity preferences update privilege. An extra POST action returns device assignment views
 * for the calling device, optionally narrowed to one location. EnableQuery lets OData query
 * options run over the returned queryable.
 */
using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemQuantityPreferencesController : DailyUseEntityController<DailyUseItemDeviceAssignment,
        Eldatix.TorvaNia.Stock.ItemDeviceAssignment, ItemDeviceAssignmentView>
    {
        internal const string LocationIdParameterName = "locationId";

        /// <summary>
        /// Overrides the privilege code the base controller checks on update actions.
        /// </summary>
        protected override string UpdateActionPermissionCheck => PrivilegeCode.DeviceItemQuantityPreferencesUpdate.ToString();

        public ItemQuantityPreferencesController(IDailyUseItemDeviceAssignmentService service,
            IItemDeviceAssignmentService itemDeviceAssignmentService,
            IDailyUseItemDeviceAssignmentValidationService validation)
            : base(service, validation, itemDeviceAssignmentService)
        {
        }

        [HttpPost, EnableQuery]
        public IQueryable<DeviceAssignmentView> ItemDeviceAssignmentViews([FromBody] ODataActionParameters parameters)
        {
            // When the request omits locationId, null is passed on, meaning no location filter. A
            // key that is present with a null value becomes an empty string through
            // Convert.ToString instead.
            string locationId = null;
            if (parameters.ContainsKey(LocationIdParameterName))
            {
                locationId = Convert.ToString(parameters[LocationIdParameterName]);
            }
            // The device id comes from the request. Service is cast back to the daily-use
            // interface to reach this view query.
            return ((IDailyUseItemDeviceAssignmentService)Service).GetItemAssignmentsViews(Request.GetDeviceId(), locationId);
        }
    }
}
