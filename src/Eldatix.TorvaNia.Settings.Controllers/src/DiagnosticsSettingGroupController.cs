/*
 * Exposes the diagnostics setting group as an OData entity. Get returns it from
 * IDiagnosticsSettingsService, with OData query options applied. Put saves a changed group only
 * after three checks in order: model state, then the EditDiagnostics privilege, then the
 * validation service.
 */
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.Validation;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class DiagnosticsSettingGroupController : ODataController
    {
        private readonly IDiagnosticsSettingsService _service;
        private readonly IDiagnosticsSettingGroupValidationService _validationService;

        public DiagnosticsSettingGroupController(IDiagnosticsSettingsService service, IDiagnosticsSettingGroupValidationService validationService)
        {
            this._service = service;
            this._validationService = validationService;
        }

        [EnableQuery]
        public DiagnosticsSettingGroup Get()
        {
            return this._service.GetDiagnosticsSettingGroup();
        }

        [HttpPut]
        public virtual IHttpActionResult Put([FromODataUri] string key, [FromBody] DiagnosticsSettingGroup entity)
        {
            if (!ModelState.IsValid)
            {
                return this.BadRequest(ModelState);
            }

            // Runs only after model validation, so a malformed body gets 400 before any privilege
            // check.
            this.Request.ThrowIfAuthorizationRequired(PrivilegeCode.EditDiagnostics.ToString(), "SettingGroup");

            // Only a critical result blocks the update, and its text becomes the 400 body; a
            // non-critical result lets the save go ahead.
            var result = this._validationService.ValidateBeforeUpdate(entity.Id, entity.DiagnosticsSettings);

            if (result.IsCritical)
            {
                return this.BadRequest(result.ToString());
            }

            this._service.UpdateDiagnosticsSettingsGroup(entity);

            // Returns the entity as it was received, not as re-read from the service.
            return this.Ok(entity);
        } 
    }
}
