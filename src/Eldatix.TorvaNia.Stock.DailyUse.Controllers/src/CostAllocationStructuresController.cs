/*
 * Answers an OData POST action that lists the cost allocation values allowed at one level, given
 * the definitions already chosen and an optional item. The action reads its parameters by the
 * constant names below and takes the user name and role from the current thread principal. It then
 * runs the validation service with the same inputs before asking the structure service for values.
 * A critical validation result ends the request with 400 and the result's text; otherwise
 * EnableQuery shapes the returned IQueryable.
 */
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CostAllocationStructuresController : ODataController
    {
        internal const string PreviousDefinitionsParameterName = "definitions";
        internal const string LevelIdParameterName = "levelId";
        internal const string ItemIdParameterName = "itemId";

        private readonly IDailyUseCostAllocationStructureService _costAllocationStructureService;
        private readonly IDailyUseCostAllocationStructureValidationService _validationService;

        public CostAllocationStructuresController(IDailyUseCostAllocationStructureService costAllocationStructureService, IDailyUseCostAllocationStructureValidationService validationService)
        {
            _costAllocationStructureService = costAllocationStructureService;
            _validationService = validationService;
        }

        [EnableQuery]
        [System.Web.Http.HttpPost]
        public IQueryable<CostAllocationDefinitionView> ValuesForLevel([System.Web.Http.FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest));
            }

            // The definitions and levelId entries are required: a missing key makes the dictionary
            // indexer throw, and a null definitions value makes ToArray throw. The array is built
            // once, so validation and the query receive the same instance.
            var definitions = ((IEnumerable<string>) parameters[PreviousDefinitionsParameterName]).ToArray();
            var levelId = (string)parameters[LevelIdParameterName];
            string itemId = null;
            // The itemId entry is optional and stays null when the body omits it.
            if (parameters.ContainsKey(ItemIdParameterName))
            {
                itemId = (string) parameters[ItemIdParameterName];
            }
            var userName = Thread.CurrentPrincipal.GetUserName();
            var role = Thread.CurrentPrincipal.GetRole();

            var validation = _validationService.OnGetValuesForLevel(userName, role, levelId, definitions, itemId);
            // Only a critical result blocks the query; non-critical messages are dropped.
            if (validation.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(validation.ToString()) });
            }

            return _costAllocationStructureService.GetValuesForLevel(userName, role, levelId, definitions, itemId, Request.GetDeviceId());
        }
    }
}
