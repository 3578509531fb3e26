/*
 * Writes storage modules received from a provider to the database in two passes, because modules
 * can point to one another through ConnectedModuleId and ConnectedModuleInternalId. OnExecute
 * first records each module's link, clears the links and saves every module; it then puts the
 * links back on the same instances and saves them all again. AddOrUpdateModules does both saves,
 * opening a fresh context each time and matching rows by InternalId. A cancellation request is
 * checked before each module in every pass and escapes the catch blocks, while other failures are
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class StoreStorageModulesToDatabaseCommand : StoreEntitiesToDatabaseCommand<StorageModule>
    {
        public StoreStorageModulesToDatabaseCommand(
            Func<IDbContext> dbContext,
            Func<IEnumerable<StorageModule>> entitiesProvider,
            ILoggingContext logContext,
            int customerId,
            string deviceId) :
            base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed)
        {
        }

        protected override void OnExecute()
        {
            // A null result from the provider is treated as an empty list, so nothing is written.
            var receivedModules = EntitiesProvider()?.ToList() ?? new List<StorageModule>();

            if (receivedModules.Count > 0)
            {
                try
                {
                    // Links are captured before they are cleared. The second pass restores them
                    // from this list, matched by module instance.
                    var connectedModules = receivedModules
                        .Where(i => i.ConnectedModuleId != null)
                        .Select(i => new {Module = i, Id = i.Id, ConnectedModuleId = i.ConnectedModuleId, ConnectedModuleInternalId = i.ConnectedModuleInternalId})
                        .ToList();
                    receivedModules.ForEach(i =>
                    {
                        // Validate that thread has NOT been cancelled
                        Token.ThrowIfCancellationRequested();
                        // Clearing the navigation property as well as both ids keeps the first
                        // save from writing any link, so no row refers to a module that has not
                        // been saved yet.
                        i.ConnectedModule = null;
                        i.ConnectedModuleId = null;
                        i.ConnectedModuleInternalId = null;
                    });
                    AddOrUpdateModules(receivedModules);
                    receivedModules.ForEach(m =>
                    {
                        // Validate that thread has NOT been cancelled
                        Token.ThrowIfCancellationRequested();
                        // A module that had no link finds no entry here and keeps null ids.
                        var connectedModule = connectedModules.FirstOrDefault(cm => ReferenceEquals(cm.Module, m));
                        m.ConnectedModuleId = connectedModule?.ConnectedModuleId;
                        m.ConnectedModuleInternalId = connectedModule?.ConnectedModuleInternalId;
                    });
                    // By now every module row exists, so the restored links can point to modules
                    // that came later in the list.
                    AddOrUpdateModules(receivedModules);
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    _logContext.LogFailureEvent(e.GetMessage());
                }
                catch (Exception e) when (!e.IsOperationCanceledException())
                {
                    _logContext.LogFailureEvent(e);
                }
            }
        }

        private void AddOrUpdateModules(IReadOnlyCollection<StorageModule> modules)
        {
            using (var dbContext = _dbContext())
            {
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                dbContext.Configuration.ValidateOnSaveEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;
                dbContext.Configuration.LazyLoadingEnabled = false;
                foreach (var module in modules)
                {
                    // Validate that thread has NOT been cancelled
                    Token.ThrowIfCancellationRequested();
                    // AddOrUpdate looks for a row with the same InternalId and updates it or
                    // inserts a new one; saving after each module means rows saved before a
                    // failure or cancellation stay written.
                    dbContext.Set<StorageModule>().AddOrUpdate(e => e.InternalId, module);
                    dbContext.SaveChanges();
                }
            }
        }
    }
}
