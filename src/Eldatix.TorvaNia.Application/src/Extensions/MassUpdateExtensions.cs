using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Web.Http;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class MassUpdateExtensions
    {
        /// <summary>
        /// Applies each mass update to the entity of the same Id, validates the changed entities in a
        /// read-only unit of work and saves those without a critical result in one unit of work.
        /// Updates whose entity does not exist, fails validation or fails to save are left out of the
        /// returned entities.
        /// </summary>
        public static IQueryable<TEntity> PutMany<TEntity, TMassUpdate>(this ApiController controller,
            IEntityService<TEntity> entityService,
            IEntityValidationService<TEntity> validationService,
            IUnitOfWorkConfigurator unitOfWorkConfigurator,
            IReadOnlyCollection<TMassUpdate> massUpdates,
            Action<TEntity, TMassUpdate> updateLogic,
            params Type[] unitOfWorkExceptions)
            where TEntity : class, IIdentifyableType
            where TMassUpdate : IIdentifyableType
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var methodName = $"{controller.GetType().Name}.PutMany";
            TorvaNiaEventSource.Log.MassOperationStarted(customerId, methodName, massUpdates.Count);
            var timer = Stopwatch.StartNew();

            var updatesById = massUpdates.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.Last());
            var ids = updatesById.Keys.ToArray();
            List<TEntity> entitiesToUpdate;

            using (unitOfWorkConfigurator?.BeginReadOnlyUnitOfWork($"{methodName}-Validation"))
            {
                entitiesToUpdate = entityService.Get().Where(x => ids.Contains(x.Id)).ToList();
                foreach (var entity in entitiesToUpdate)
                {
                    updateLogic(entity, updatesById[entity.Id]);
                }

                if (validationService is IManyEntitiesValidationService<TEntity> manyEntitiesValidationService)
                {
                    entitiesToUpdate = manyEntitiesValidationService.ValidateBeforeUpdateMany(entitiesToUpdate)
                        .Where(x => !x.Value.IsCritical).Select(x => x.Key).ToList();
                }
                else if (validationService != null)
                {
                    entitiesToUpdate = entitiesToUpdate.Where(x => !validationService.ValidateBeforeUpdate(x.Id, x).IsCritical).ToList();
                }
            }

            TorvaNiaEventSource.Log.EntitiesValidatedInMassOperation(customerId, $"{methodName}-Validation", entitiesToUpdate.Count, timer.Elapsed.ToString());
            timer.Restart();

            var updatedEntities = new List<TEntity>();
            using (unitOfWorkConfigurator?.BeginUnitOfWork(methodName, unitOfWorkExceptions))
            {
                if (entityService is IManyEntitiesService<TEntity> manyEntitiesService)
                {
                    manyEntitiesService.UpdateMany(entitiesToUpdate);
                    updatedEntities.AddRange(entitiesToUpdate);
                }
                else
                {
                    foreach (var entity in entitiesToUpdate)
                    {
                        try
                        {
                            if (entityService.Update(entity, entity.Id))
                            {
                                updatedEntities.Add(entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            TorvaNiaEventSource.Log.Failure(customerId, ex);
                        }
                    }
                }
            }

            TorvaNiaEventSource.Log.EntitiesUpdatedInMassOperation(customerId, methodName, updatedEntities.Count, timer.Elapsed.ToString());

            return updatedEntities.AsQueryable();
        }
    }
}
