/*
 * Exposes the general setting group as an OData entity. Get returns it from
 * IGeneralSettingsService, and Put saves it once model state is valid and the caller holds
 * EditGeneral. Before saving, Put validates both the GeneralSettings and the CustomerSettings
 * parts of the entity against the same entity Id. The first critical result stops the request with
 * 400.
 */
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.Validation;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class GeneralSettingGroupController : ODataController
    {
        private readonly IGeneralSettingsService _settingService;
        private readonly IGeneralSettingGroupValidationService _settingGroupValidationService;

        public GeneralSettingGroupController(IGeneralSettingsService settingService,
            IGeneralSettingGroupValidationService settingGroupValidationService)
        {
            _settingService = settingService;
            _settingGroupValidationService = settingGroupValidationService;
        }

        [EnableQuery]
        public GeneralSettingGroup Get()
        {
            return _settingService.GetGeneralSettingGroup();
        }

        [HttpPut]
        public virtual IHttpActionResult Put([FromODataUri] string key, [FromBody] GeneralSettingGroup entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            this.Request.ThrowIfAuthorizationRequired(PrivilegeCode.EditGeneral.ToString(),
                "SettingGroup");

            var result = _settingGroupValidationService.ValidateBeforeUpdate(entity.Id, entity.GeneralSettings);
            if (result.IsCritical)
            {
                return BadRequest(result.ToString());
            }

            // Reuses result, so this check runs only when the general settings have already
            // passed; a critical result for the customer settings returns 400 before anything is
            // saved.
            result = _settingGroupValidationService.ValidateBeforeUpdate(entity.Id, entity.CustomerSettings);
            if (result.IsCritical)
            {
                return BadRequest(result.ToString());
            }

            // Reached only when neither validation returned a critical result; the response echoes
            // the entity as received.
            _settingService.UpdateGeneralSettingsGroup(entity);

            return Ok(entity);
        }
    }
}
