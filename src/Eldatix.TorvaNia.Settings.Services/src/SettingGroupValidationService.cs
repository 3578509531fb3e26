namespace Eldatix.TorvaNia.Settings.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Domain.Model.Validation;
    using Domain.Services.Validation;

    /// <summary>
    ///     The setting group validation service.
    /// </summary>
    public class SettingGroupValidationService : EntityValidationServiceBase, ISettingGroupValidationService
    {
        #region Fields

        /// <summary>
        ///     The setting value validation service.
        /// </summary>
        private readonly ISettingValueValidationService _settingValueValidationService;

        /// <summary>
        ///     The setting group service
        /// </summary>
        private readonly ISettingGroupService _settingGroupService;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingGroupValidationService" /> class.
        /// </summary>
        /// <param name="settingValueValidationService">The setting value validation service.</param>
        /// <param name="settingGroupService">The setting group service.</param>
        public SettingGroupValidationService(ISettingValueValidationService settingValueValidationService, ISettingGroupService settingGroupService)
        {
            _settingValueValidationService = settingValueValidationService;
            _settingGroupService = settingGroupService;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Validates setting group before add.</summary>
        /// <param name="entity">The entity.</param>
        /// <returns>Validation result.</returns>
        public virtual EntityValidationResult ValidateBeforeAdd(SettingGroup entity)
        {
            // Adding a group is always refused with a critical result, whatever the entity holds.
            return Critical("SettingAddingNotAllowed");
        }

        /// <summary>Validates setting group before delete.</summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Validation result.</returns>
        public virtual EntityValidationResult ValidateBeforeDelete(string id)
        {
            // Deleting a group is always refused with a critical result, whatever the id.
            return Critical("SettingDeletionNotAllowed");
        }

        /// <summary>Validates setting group before update.</summary>
        /// <param name="id">The identifier.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>Validation result.</returns>
        public virtual EntityValidationResult ValidateBeforeUpdate(string id, SettingGroup entity)
        {
            // A null entity has nothing to check, so it passes.
            if (entity == null)
            {
                return Ok();
            }

            // Called before the loop so each setting value is checked against the group as
            // extended here.
            _settingGroupService.ExtendSettingGroupWithValidationInformation(entity);

            List<EntityValidationResult> validationResults = new List<EntityValidationResult>();

            // Every value is checked, with no stop at the first failure, so all problems are
            // reported together. An empty group passes.
            foreach (SettingValue item in entity.SettingValues)
            {
                EntityValidationResult validationResult = _settingValueValidationService.ValidateBeforeUpdate(item.Id, item);

                // Results without messages are dropped, so only failing values count.
                if (validationResult.Messages.Length > 0)
                {
                    validationResults.Add(validationResult);
                }
            }

            if (validationResults.Count > 0)
            {
                // Merges all messages into one result; values with 1 and 2 messages give 3.
                return new EntityValidationResult(validationResults.SelectMany(x => x.Messages));
            }

            return Ok();
        }

        #endregion
    }
}
