using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    // The settings services' contracts, declared from their implementations in this part.

    public interface ISettingValueService : IEntityService<SettingValue>
    {
        bool AddOrUpdate(SettingValue settingValue);

        void AddOrUpdateMany(IReadOnlyCollection<SettingValue> entities);
    }

    public interface ISettingGroupService : IReadOnlyService<SettingGroup>
    {
        T Get<T>(string id, Func<SettingGroup, IEnumerable<SettingValue>, T> factory) where T : SettingGroup;

        void ExtendSettingGroupWithValidationInformation(SettingGroup group);

        (SettingValue[] Existing, SettingValue[] Updated) GetUpdateValues(SettingGroup group);

        bool Update(SettingGroup group, SettingValue[] existingValues, SettingValue[] valuesToBeUpdated);

        bool Update(SettingGroup group, string id);
    }

    public interface IGeneralSettingsService
    {
        GeneralSettingGroup GetGeneralSettingGroup();

        void UpdateGeneralSettingsGroup(GeneralSettingGroup group);

        TimeZoneInfoView CurrentTimeZone();

        DayOfWeek FirstDayOfWeek();
    }

    public interface IDiagnosticsSettingsService
    {
        DiagnosticsSettingGroup GetDiagnosticsSettingGroup();

        void UpdateDiagnosticsSettingsGroup(DiagnosticsSettingGroup group);
    }

    public interface IGridSettingsService : IEntityService<GridSettings>
    {
    }

    public interface ICustomerSettingsService : IEntityService<CustomerSettings>
    {
        CustomerSettings AddOrUpdate(System.IO.Stream imageStream);

        bool Delete();
    }

    public interface IUserSettingsService
    {
        UserSettings InsertOrUpdate(string userName, UserSettings settings);
    }

    public interface ICustomerFeatureFlagsService
    {
        string[] GetFeatures();
    }

    public interface ISettingsService
    {
        void UpdateCustomerSettings(InstallationType installationType);

        void UpdateFeatureFlags(string featureFlags);

        void InitializeSettings();
    }

    public interface ISettingValueValidationService
    {
        EntityValidationResult ValidateBeforeGet(string id);

        EntityValidationResult ValidateBeforeAdd(SettingValue entity);

        EntityValidationResult ValidateBeforeDelete(string id);

        EntityValidationResult ValidateBeforeUpdate(string id, SettingValue entity);
    }

    public interface IGridSettingsValidationService : IEntityValidationService<GridSettings>, IManyEntitiesValidationService<GridSettings>
    {
    }

    /// <summary>
    /// A user's own settings of the admin portal.
    /// </summary>
    public class UserSettings
    {
        public bool RememberLastDevice { get; set; }
    }
}

namespace Eldatix.TorvaNia.Settings.Contracts.Validation
{
    public interface IGeneralSettingGroupValidationService : ISettingGroupValidationService
    {
        EntityValidationResult ValidateBeforeUpdate(string id, CustomerSettingsGroup settings);

        EntityValidationResult ValidateBeforeUpdate(string id, GeneralSettings settings);
    }

    public interface IDiagnosticsSettingGroupValidationService : ISettingGroupValidationService
    {
        EntityValidationResult ValidateBeforeUpdate(string id, DiagnosticsSettings settings);
    }
}
