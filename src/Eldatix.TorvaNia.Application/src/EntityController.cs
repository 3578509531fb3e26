/*
 * Adds create, replace, patch, single delete and bulk delete actions on top of the read-only
 * entity controller. Each single-entity write runs the same steps in order: an access check for
 * IAuthorizedEntity types, a model-state check, optional hydration through IPrefilledEntityService
 * that yields a metadata dictionary, validation (the prefilled variant also receives that
 * metadata), and then an overridable Add, Update or Delete delegate. DeleteMany loads the
 * requested entities, validates them inside a read-only unit of work, deletes them inside a
 * writable one, logs timings and returns the ids that failed. The unit-of-work configurator is
 * optional; when it is null, no units of work are opened.
 */
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Microsoft.AspNet.OData;

namespace Eldatix.TorvaNia.Application
{
	public abstract class EntityController<TEntity> : ReadOnlyEntityController<TEntity>
		where TEntity : class, IIdentifyableType, new()
	{
		protected readonly IEntityService<TEntity> _entityService;
		protected readonly IEntityValidationService<TEntity> _validationService;
		protected IUnitOfWorkConfigurator _unitOfWorkConfigurator;
		public const string DeleteManyKeysParameter = "keys";

		protected EntityController(
			IEntityService<TEntity> entityService,
			IEntityValidationService<TEntity> validationService,
			IUnitOfWorkConfigurator unitOfWorkConfigurator) : this(entityService, validationService)
		{
			// This constructor runs the two-argument constructor first. When that one is called
			// directly, _unitOfWorkConfigurator stays null and the ?. calls in DeleteMany turn
			// each using block into a no-op.
			_unitOfWorkConfigurator = unitOfWorkConfigurator;
		}

		protected EntityController(
			IEntityService<TEntity> entityService,
			IEntityValidationService<TEntity> validationService) : base(entityService, validationService, "Get")
		{
			_entityService = entityService;
			_validationService = validationService;
		}


		[HttpPost]
		public virtual IHttpActionResult Post([FromBody] TEntity entity)
		{
			// PostEntity signals every failure by throwing HttpResponseException, so Created is
			// reached only after the add. The entity is then read back by entity.Id, which must be
			// set by the time PostEntity returns.
			PostEntity(entity);
			return Created(GetEntity(entity.Id));
		}

		protected void PostEntity(TEntity entity)
		{
			//Authorize
			if ((entity is IAuthorizedEntity) && !Request.CheckAccess("Post", typeof(TEntity).Name))
			{
				// Only entities that implement IAuthorizedEntity are checked, and the test uses
				// the runtime instance. Delete and DeleteMany test the declared type instead,
				// because they have no instance.
				throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
				{
					Content = new StringContent(HttpStatusCode.Forbidden.ToString())
				});
			}

			if (!ModelState.IsValid)
			{
				// All model errors are joined with ", ". An error with an empty message
				// contributes its exception's message instead, so two errors give "first, second".
				throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
				{
					Content = new StringContent(string.Join(", ", ModelState.Values.SelectMany(v => v.Errors)
						.Select(x => string.IsNullOrEmpty(x.ErrorMessage) ? x.Exception?.Message : x.ErrorMessage)))
				});
			}

			// When the service is not prefilled, metadata stays null and is passed as null to
			// validation and to AddAction.
			Dictionary<string, object> metadata = null;
			if (_entityService is IPrefilledEntityService<TEntity> prefilledEntityService)
			{
				metadata = prefilledEntityService.HydrateModelBeforeAdd(entity);
			}

			// The validation interface is chosen independently of the entity service, so a
			// prefilled validator can receive null metadata.
			if (_validationService is IPrefilledEntityValidationService<TEntity> prefilledEntityValidationService)
			{
				EntityValidationResultExtension.ThrowIfCritical(prefilledEntityValidationService.ValidateBeforeAdd(entity, metadata));
			}
			else
			{
				EntityValidationResultExtension.ThrowIfCritical(_validationService.ValidateBeforeAdd(entity));
			}

			// AddAction is a virtual property so subclasses can replace the persistence step. The
			// default implementation dispatches on IPrefilledEntityService again.
			AddAction(_entityService, entity, metadata);
		}

		[HttpPut]
		public virtual IHttpActionResult Put([FromODataUri] string key, TEntity entity)
		{
			PutEntity(key, entity);
			// The response re-reads the entity by the route key, not by the Id in the body.
			return Ok(GetEntity(key));
		}

		protected void PutEntity(string key, TEntity entity)
		{
			//Authorize
			if ((entity is IAuthorizedEntity) && !Request.CheckAccess("Put", typeof(TEntity).Name, key))
			{
				throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
				{
					Content = new StringContent(HttpStatusCode.Forbidden.ToString())
				});
			}

			ModelState.ThrowIfNotValid();

			Dictionary<string, object> metadata = null;
			if (_entityService is IPrefilledEntityService<TEntity> prefilledEntityService)
			{
				metadata = prefilledEntityService.HydrateModelBeforeUpdate(entity);
			}

			if (_validationService is IPrefilledEntityValidationService<TEntity> prefilledEntityValidationService)
			{
				EntityValidationResultExtension.ThrowIfCritical(prefilledEntityValidationService.ValidateBeforeUpdate(key, entity, metadata));
			}
			else
			{
				EntityValidationResultExtension.ThrowIfCritical(_validationService.ValidateBeforeUpdate(key, entity));
			}

			// A false return from UpdateAction means nothing matched the key, and it becomes 404.
			// This check happens only after authorization and validation have passed.
			if (!UpdateAction(_entityService, entity, key, metadata))
			{
				throw new HttpResponseException(HttpStatusCode.NotFound);
			}
		}

		protected void PatchEntity(string key, ExpandoObject entity)
		{
			// SingleOrDefault yields null when nothing matches and throws when several entities
			// match. A null result is passed on to GetPatchedEntity as is.
			var entityToPut = Service.Get().SingleOrDefault(x => x.Id == key);
			var patchedEntity = GetPatchedEntity(entityToPut, entity);

			// The merged entity goes through the full PutEntity path, so access checks, validation
			// and the 404 also apply to patches.
			PutEntity(key, patchedEntity);
		}

		[HttpDelete]
		public virtual IHttpActionResult Delete([FromODataUri] string key)
		{
			// The key is not passed to CheckAccess here, unlike in PutEntity.
			if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) && !Request.CheckAccess("Delete", typeof(TEntity).Name))
			{
				return StatusCode(HttpStatusCode.Forbidden);
			}

			var validationResult = _validationService.ValidateBeforeDelete(key);
			if (validationResult.IsCritical)
			{
				// A critical validation result becomes a 400 whose body is the result's text, and
				// the delete is skipped.
				return CreateDeleteResponse(key, validationResult);
			}

			if (!DeleteAction(_entityService, key))
			{
				return NotFound();
			}

			return CreateDeleteResponse(key);
		}

		public virtual IHttpActionResult CreateDeleteResponse(string id,
			EntityValidationResult validationResult = null)
		{
			if (validationResult?.IsCritical == true)
			{
				return BadRequest(validationResult.ToString());
			}

			// A null or non-critical result gives 204 No Content.
			return StatusCode(HttpStatusCode.NoContent);
		}

		[HttpPost]
		[EnableQuery(MaxExpansionDepth = 9, MaxNodeCount = 1000)]
		public virtual IHttpActionResult DeleteMany(ODataActionParameters parameters)
		{
			if (!ModelState.IsValid)
				return BadRequest(ModelState);

			if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) && !Request.CheckAccess("Delete", typeof(TEntity).Name))
			{
				return StatusCode(HttpStatusCode.Forbidden);
			}

			var customerId = Thread.CurrentPrincipal.GetCustomerId();

			var methodName = $"{GetType().Name}.DeleteMany";
			// The "keys" action parameter is cast to IEnumerable<string>. Duplicate keys remain in
			// this array and in the counts that are logged, but keysSet removes them.
			string[] keysParameter = ((IEnumerable<string>) parameters[DeleteManyKeysParameter]).ToArray();
			TorvaNiaEventSource.Log.MassOperationStarted(customerId, methodName, keysParameter.Length);

			List<string> failedIds = new List<string>();
			var keysSet = new HashSet<string>(keysParameter);

			// ToList materializes the query so that entities can be removed from the list below
			// without querying the store again.
			var entitiesToDelete = ((IReadOnlyService<TEntity>)_entityService).Get()
				.Filter(keysSet, z => keysSet.Contains(z.Id), z => z, x => keysSet.Contains(x.Id))
				.ToList(); //evaluate enumerable into memory

			// One stopwatch times validation first, is restarted, and then times deletion.
			var massDeletionTimer = new Stopwatch();
			massDeletionTimer.Start();

			using (_unitOfWorkConfigurator?.BeginReadOnlyUnitOfWork($"{GetType().Name}.DeleteMany-Validation"))
			{
				if (_validationService is IManyEntitiesValidationService<TEntity> manyEntitiesValidationService)
				{
					var validatedEntities = manyEntitiesValidationService.ValidateBeforeDeleteMany(entitiesToDelete);
					// The bulk validator returns a map from each entity to its result. Ids with
					// critical results go to failedIds and the rest are kept for deletion. A
					// requested key with no loaded entity appears in neither list.
					failedIds = new List<string>(validatedEntities.Where(x => x.Value.IsCritical).Select(x => x.Key.Id));
					entitiesToDelete = validatedEntities.Where(x => !x.Value.IsCritical).Select(x => x.Key).ToList();
				}
				else
				{
					// This fallback validates each key on its own. When validation throws, the
					// failure is logged, the key is marked failed and every loaded entity with
					// that id is removed.
					foreach (var key in keysParameter)
					{
						try
						{
							var validation = _validationService.ValidateBeforeDelete(key);
							if (validation.IsCritical)
							{
								failedIds.Add(key);
								entitiesToDelete.Remove(entitiesToDelete.First(x => x.Id == key));
							}
						}
						catch (Exception ex)
						{
							TorvaNiaEventSource.Log.Failure(customerId, ex);
							failedIds.Add(key);
							entitiesToDelete.RemoveAll(x => x.Id == key);
						}
					}
				}
			}

			TimeSpan elapsed = massDeletionTimer.Elapsed;
			// The logged count is the number of requested keys, not the number of entities found.
			TorvaNiaEventSource.Log.EntitiesValidatedInMassOperation(customerId, $"{GetType().Name}.DeleteMany-Validation", keysParameter.Length,
				elapsed.ToString());
			massDeletionTimer.Restart();

			var entitiesProcessed = 0;

			// Every deletion shares one writable unit of work named after methodName.
			using (_unitOfWorkConfigurator?.BeginUnitOfWork(methodName))
			{
				if (_entityService is IManyEntitiesService<TEntity> manyEntitiesService)
				{
					// On the bulk path entitiesProcessed is never incremented, so the logged
					// processed count is 0.
					manyEntitiesService.DeleteMany(entitiesToDelete);
				}
				else
				{
					foreach (var entity in entitiesToDelete)
					{
						try
						{
							// A false return or an exception marks only that entity as failed, and
							// the loop continues with the rest.
							if (!_entityService.Delete(entity))
							{
								failedIds.Add(entity.Id);
								continue;
							}

							entitiesProcessed++;
						}
						catch (Exception ex)
						{
							TorvaNiaEventSource.Log.Failure(customerId, ex);
							failedIds.Add(entity.Id);
						}
					}
				}
			}

			elapsed = massDeletionTimer.Elapsed;
			TorvaNiaEventSource.Log.EntitiesUpdatedInMassOperation(customerId, methodName, entitiesProcessed, elapsed.ToString());

			massDeletionTimer.Stop();

			// By default the response is 200 with the failed ids, and ids is ignored; subclasses
			// can override this to shape the response.
			return CreateDeleteManyResponse(keysParameter, failedIds);
		}

		protected IQueryable<TEntity> PutMany<TMassUpdate>(
			IReadOnlyCollection<TMassUpdate> massUpdates, 
            Action<TEntity, TMassUpdate> updateLogic,
			params Type[] unitOfWorkExceptions) where TMassUpdate : IIdentifyableType
		{
            // Updates with a null Id, and updates whose Put access check fails for that Id, are
            // dropped silently before the PutMany extension runs. This filter applies whether or
            // not TEntity implements IAuthorizedEntity.
            return this.PutMany(_entityService, _validationService, _unitOfWorkConfigurator,
                massUpdates.Where(x => x.Id != null).Where(x => Request.CheckAccess("Put", typeof(TEntity).Name, x.Id)).ToList(), updateLogic, unitOfWorkExceptions);
		}

		protected virtual IHttpActionResult CreateDeleteManyResponse(IEnumerable<string> ids, IEnumerable<string> failedIds)
		{
			return Ok(failedIds);
		}

        public delegate void AddActionDelegate(IEntityService<TEntity> service, TEntity entity,
            Dictionary<string, object> metadata);

        protected virtual AddActionDelegate AddAction
        {
            get
            {
                return (service, ent, metadata) =>
                {
                    if (service is IPrefilledEntityService<TEntity> prefilledEntityService)
                    {
                        prefilledEntityService.Add(ent, metadata);
                        return;
                    }

                    service.Add(ent);
                };
            } 
        }
        public delegate bool UpdateActionDelegate(IEntityService<TEntity> service, TEntity entity, string key, Dictionary<string, object> metadata);
        protected virtual UpdateActionDelegate UpdateAction
        {
            get
            {
                return (service, entity, key, metadata) =>
                {
                    if (service is IPrefilledEntityService<TEntity> prefilledEntityService)
                    {
                        // The service's boolean result is returned as is, and PutEntity maps false
                        // to 404.
                        return prefilledEntityService.Update(entity, key, metadata);
                    }

                    return service.Update(entity, key);
                };
            } 
        }
		protected virtual Func<IEntityService<TEntity>, string, bool> DeleteAction
        {
            get
            {
                return (service, key) =>
                {
                    // The default delete works by key and returns the service's result, which
                    // Delete maps to 404 when it is false.
                    return service.Delete(key);
                };
            } 
        }
	}
}
