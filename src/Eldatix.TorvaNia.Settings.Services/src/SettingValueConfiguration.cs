/*
 * Sets up import and export of setting values: Value is declared as an exported property and
 * IsDeleted is removed, any Excel id is accepted, and the validation and storage services are
 * resolved from the Autofac container. ValidatorAction and ServiceAction each open a fresh
 * lifetime scope, resolve one service, run the caller's action and dispose the scope.
 * CreateLifeTimeScopeContext instead hands an open scope and both services to a context object, so
 * they stay usable for as long as that context is used.
 */
using System;
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;
using Eldatix.TorvaNia.Settings.Services.ImportExport;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class SettingValueConfiguration : EntityConfiguration<SettingValue>, ILifetimeScopeContextProvider<SettingValue>
    {
        private readonly IContainer _container;

        public SettingValueConfiguration(IContainer container) :
            base(null, null, typeof(SettingValue).Name, false)
        {
            _container = container;
            HasProperty(x => x.Value);
            RemoveProperty(x => x.IsDeleted);
        }

        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            // Every Excel id passes; knownKeys is not consulted.
            return true;
        }

        protected override void ValidatorAction(Action<IEntityValidationService<SettingValue>> action)
        {
            // The resolved service belongs to this scope and is disposed with it when the action
            // returns, so the action must not keep the reference.
            using (var scope = _container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IImportExportSettingValueValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<SettingValue>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IImportExportSettingValueService>());
            }
        }

        public ILifetimeScopeContext<SettingValue> CreateLifeTimeScopeContext()
        {
            // This scope is not disposed here; it is passed to the returned context along with the
            // two services resolved from it.
            var scope = _container.BeginLifetimeScope();
            return new LifetimeScopeImportExportSettingsContext<SettingValue>(scope,
                scope.Resolve<IImportExportSettingValueValidationService>(),
                scope.Resolve<IImportExportSettingValueService>());
        }
    }
}
