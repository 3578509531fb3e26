/*
 * Serves item device assignments and hides the consignment flag when the settings turn
 * consignments off. A lazily read settings flag decides whether each read passes rows through
 * unchanged or clears IsConsignment on them. Both the id lookup and the interface query go through
 * this check.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class ItemDeviceAssignmentDailyUseDbRepository : EntityDbRepository<ItemDeviceAssignment>, IItemDeviceAssignmentRepository
    {
        /// <summary>
        /// The flag is computed at most once per repository instance, on first use, so a settings
        /// change is not seen by an instance that has already read it.
        /// </summary>
        private readonly Lazy<bool> _areConsignmentsAllowedLazy;

        private bool AreConsignmentsAllowed
        {
            get { return _areConsignmentsAllowedLazy.Value; }
        }

        public ItemDeviceAssignmentDailyUseDbRepository(
            DbContext dbContext,
            ISettingsViewRepository settingsViewRepository) : base(dbContext)
        {
            // A missing settings row counts as allowed (true). More than one row makes
            // SingleOrDefault throw InvalidOperationException on first access.
            _areConsignmentsAllowedLazy = new Lazy<bool>(() =>
                settingsViewRepository.Get().SingleOrDefault()?.AreConsignmentsAllowed ?? true);
        }

        public override ItemDeviceAssignment Get(string id)
        {
            // When allowed, the base result is returned as is.
            if (AreConsignmentsAllowed)
            {
                return base.Get(id);
            }

            var result = base.Get(id);

            if (result != null)
            {
                // Clearing the flag on the returned object keeps callers from seeing consignment
                // status while consignments are off; a null result is passed through.
                result.IsConsignment = false;
            }

            return result;
        }

        /// <summary>
        /// This is an explicit interface member, so the masking applies only to calls made through
        /// IItemDeviceAssignmentRepository. It is handed out as a query, as the services compose it
        /// further; the masked one runs in memory.
        /// </summary>
        IQueryable<ItemDeviceAssignment> IItemDeviceAssignmentRepository.Get()
        {
            if (AreConsignmentsAllowed)
            {
                return base.Get();
            }

            // Select is lazy, so the flag is cleared row by row each time the query is enumerated,
            // and only for rows actually read.
            return base.Get().AsEnumerable().Select(x =>
            {
                x.IsConsignment = false;

                return x;
            }).AsQueryable();
        }
    }
}
