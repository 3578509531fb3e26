/*
 * Exposes a generic OData controller for one entity type. Reads, single lookups and batch lookups
 * go through the subclass's queryable Transform, and writes use the entity Transform before
 * validating and calling the entity service. Access checks run only when TEntity implements
 * IAuthorizedEntity, except in GetByIds and PutMany, which check every key. Post, Put and Patch
 * answer with the row reread by id, so clients see the stored state. DeleteMany validates inside a
 * read-only unit of work and then deletes inside a separate unit of work, returning the ids it
 * could not delete.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Exceptions;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application
{
    /// <summary>
    /// TClientEntity needs a public parameterless constructor because GetByIds builds placeholder
    /// client entities for ids the caller may not read.
    /// </summary>
    public abstract class ClientEntityController<TEntity, TClientEntity> : ODataControllerEx
        where TEntity : Entity where TClientEntity : ClientEntity, new()
    {
        /// <summary>
        /// Source of every query and the target of add, update and delete. Subclass Transform
        /// implementations and PutMany also receive it.
        /// </summary>
        protected readonly IEntityService<TEntity> EntityService;

        protected readonly IEntityValidationService<TEntity> EntityValidationService;

        /// <summary>
        /// May be null: DeleteMany opens its units of work with ?., so a null configurator leaves
        /// both using blocks holding null and no unit of work is started.
        /// </summary>
        protected readonly IUnitOfWorkConfigurator UnitOfWorkConfigurator;

        protected ClientEntityController(IEntityService<TEntity> entityService,
            IEntityValidationService<TEntity> entityValidationService,
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            EntityService = entityService;
            EntityValidationService = entityValidationService;
            UnitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// Returns odata queryable.
        /// Implementations must project TEntity to TClientEntity if the client entity does not share the same data model as the entity
        /// If entity and client entity shares the same data model then just return the entities (TEntity)
        /// </summary>
        protected abstract IQueryable<TClientEntity> Transform(IQueryable<TEntity> entities);

        /// <summary>
        /// Projects TClientEntity client entity to TEntity
        /// Implementations must project TClientEntity to TEntity if the client entity does not share the same data model as services
        /// If entity and client entity shares the same data model then just return the TEntity entity
        /// </summary>
        protected abstract TEntity Transform(TClientEntity clientEntity);

        /// <summary>
        /// Filters on Id before projecting, so the projection only sees matching rows.
        /// SingleOrDefault yields null when no row matches and throws if several rows share the id;
        /// ?. passes through a null projection.
        /// </summary>
        protected virtual TClientEntity Transform(string id) =>
            Transform(EntityService.Get().Where(x => x.Id == id))?.SingleOrDefault();

        /// <summary>
        /// Gets all TEntity from the datastore, projects them to <see cref="TClientEntity"/> based on the 'OData clause' in the url
        /// and returns the result
        /// </summary>
        [HttpGet]
        [EnableQuery]
        public IQueryable<TClientEntity> Get(ODataQueryOptions options = null)
        {
            // This overload returns IQueryable rather than an action result, so a denial can only
            // be signalled by throwing an HttpResponseException with status 403.
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !Request.CheckAccess("Get", typeof(TEntity).Name))
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden) {Content = new StringContent("Forbidden")});

            // The query is returned unexecuted; EnableQuery applies the URL's filter, select,
            // expand and paging when the response is serialized.
            return Transform(EntityService.Get());
        }

        /// <summary>
        /// Returns the <see cref="TClientEntity"/> with the specified id
        /// </summary>
        /// <returns> OK with the entity, 404 if the entity was not found </returns>
        [HttpGet]
        [EnableQuery]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            // Unlike the collection Get, the check here includes the key, so access can be decided
            // per entity.
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !Request.CheckAccess("Get", typeof(TEntity).Name, key))
                return StatusCode(HttpStatusCode.Forbidden);

            TClientEntity entity = Transform(key);
            if (entity == null)
                return NotFound();

            return Ok(entity);
        }

        /// <summary>
        /// Posts <see cref="TClientEntity"/> to the repository
        /// </summary>
        /// <param name="clientEntity">The posted entity</param>
        /// <returns>Returns the added entity model</returns>
        [HttpPost]
        public virtual IHttpActionResult Post([FromBody] TClientEntity clientEntity)
        {
            // Post returns 400 for invalid model state, while Put throws through ThrowIfNotValid.
            if (!ModelState.IsValid) return BadRequest(ModelState);

            TEntity entity = Transform(clientEntity);
            // Here the check tests the runtime type of the transformed instance, not
            // typeof(TEntity), and passes no key.
            if (entity is IAuthorizedEntity && !Request.CheckAccess("Post", typeof(TEntity).Name))
                return StatusCode(HttpStatusCode.Forbidden);

            EntityValidationResult validationResult = EntityValidationService.ValidateBeforeAdd(entity);
            // Only critical results block the add; non-critical results are discarded.
            if (validationResult.IsCritical)
                return BadRequest(validationResult);

            EntityService.Add(entity);
            // entity.Id is read after Add, so an id set during Add is used for the reread; if the
            // projection does not find the row, Ok receives null.
            return Ok(Transform(entity.Id));
        }

        /// <summary>
        /// Puts <see cref="TClientEntity"/> to the repository
        /// </summary>
        /// <param name="key">The id of the entity that should be updated</param>
        /// <param name="clientEntity">The posted entity</param>
        /// <returns>Returns the updated entity model</returns>
        [HttpPut]
        public virtual IHttpActionResult Put([FromODataUri] string key, [FromBody] TClientEntity clientEntity)
        {
            ModelState.ThrowIfNotValid();

            TEntity entity = Transform(clientEntity);
            if (entity is IAuthorizedEntity && !Request.CheckAccess("Put", typeof(TEntity).Name, key))
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                    {Content = new StringContent(HttpStatusCode.Forbidden.ToString())});

            // Update validation gets both the route key and the transformed entity, since the
            // body's own id may differ from the key.
            EntityValidationResult validationResult = EntityValidationService.ValidateBeforeUpdate(key, entity);
            if (validationResult.IsCritical)
                return BadRequest(validationResult);

            // A false result from Update means nothing was updated for that key and is reported as
            // 404 by throwing.
            if (!EntityService.Update(entity, key))
                throw new HttpResponseException(HttpStatusCode.NotFound);

            // Rereading through the projection returns the stored state; a row the projection
            // filters out also ends as 404.
            TClientEntity updatedClientEntity = Transform(key);
            if (updatedClientEntity == null)
                throw new HttpResponseException(HttpStatusCode.NotFound);

            return Ok(updatedClientEntity);
        }

        /// <summary>
        /// Deletes an entity with the specified id
        /// </summary>
        /// <param name="key">Identifier of the TEntity to delete</param>
        /// <returns>
        /// NoContent if the <see cref="TEntity"/> was deleted, 404 if the entity was not found
        /// BadRequest if the validation before delete failed
        /// </returns>
        [HttpDelete]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !Request.CheckAccess("Delete", typeof(TEntity).Name, key))
                return StatusCode(HttpStatusCode.Forbidden);


            // A critical validation result stops the request with 400 before anything is deleted.
            EntityValidationResult validationResult = EntityValidationService.ValidateBeforeDelete(key);
            if (validationResult.IsCritical)
                return BadRequest(validationResult);

            // The cast is needed because the two branches of the conditional have different result
            // types.
            return EntityService.Delete(key) ? (IHttpActionResult) StatusCode(HttpStatusCode.NoContent) : NotFound();
        }

        /// <summary>
        /// Returns entities matching the received keys
        /// </summary>
        /// <param name="parameters">ODataActionParameters including a keys array of ClientEntity.Id</param>
        [HttpPost]
        [EnableQuery(MaxExpansionDepth = 9, MaxNodeCount = 1000)]
        public virtual IQueryable<TClientEntity> GetByIds(ODataActionParameters parameters)
        {
            // Copying the keys into a set collapses duplicates. If "keys" is missing or not an
            // IEnumerable<string>, the as cast yields null and the HashSet constructor throws
            // ArgumentNullException.
            var idsHash = new HashSet<string>(parameters["keys"] as IEnumerable<string>);

            var includeRestricted = false;

            if (parameters.ContainsKey("includeRestricted"))
            {
                includeRestricted = (bool) parameters["includeRestricted"];
            }

            var restricted = new List<TClientEntity>();
            var restrictedIds = new HashSet<string>();
            // Iterating a ToArray snapshot allows removing keys from idsHash inside the loop.
            foreach (string key in idsHash.ToArray())
            {
                // This check runs whether or not TEntity implements IAuthorizedEntity.
                if (!Request.CheckAccess("Get", typeof(TEntity).Name, key))
                {
                    if (includeRestricted)
                    {
                        restrictedIds.Add(key);
                    }
                    idsHash.Remove(key);
                }
            }

            if (includeRestricted)
            {
                foreach (var restrictedId in restrictedIds)
                {
                    // Version 0 marks a placeholder whose data is withheld; only the id is
                    // revealed.
                    restricted.Add(new TClientEntity
                    {
                        Id = restrictedId,
                        Version = 0
                    });
                }

                // Example: keys [a, b, c] with b denied and includeRestricted true query a and c,
                // then append a placeholder for b. AsEnumerable runs the query before Concat, so
                // EnableQuery then works on an in-memory sequence.
                return Get().Where(entity => idsHash.Contains(entity.Id)).AsEnumerable().Concat(restricted).AsQueryable();
            }



            // Without includeRestricted, denied ids are dropped silently.
            return Get().Where(entity => idsHash.Contains(entity.Id));
        }

        /// <summary>
        /// Delete many entities identified by ids received in the request body
        /// </summary>
        [HttpPost]
        [EnableQuery(MaxExpansionDepth = 9, MaxNodeCount = 1000)]
        public virtual IHttpActionResult DeleteMany(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // A type-level denial rejects the whole batch with 403.
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !Request.CheckAccess("Delete", typeof(TEntity).Name))
                return StatusCode(HttpStatusCode.Forbidden);

            string[] ids = ((IEnumerable<string>) parameters["keys"]).ToArray();

            var failedToDeleteIds = new List<string>();
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)))
            {
                // Per-key denials are reported rather than failing the request. Example: keys [a,
                // b] with b denied give failedToDeleteIds [b] and ids [a].
                var deniedIds = new HashSet<string>(ids.Where(key => !Request.CheckAccess("Delete", typeof(TEntity).Name, key)));
                failedToDeleteIds.AddRange(deniedIds);
                ids = ids.Where(key => !deniedIds.Contains(key)).ToArray();
            }
            List<TEntity> entitiesToDelete = new List<TEntity>();

            var keysSet = new HashSet<string>(ids);
            entitiesToDelete = EntityService.Get().Filter(keysSet, x => keysSet.Contains(x.Id), x => x, x => keysSet.Contains(x.Id))
                .ToList();

            // The name passed in tags the unit of work with the entity type and the operation.
            using (UnitOfWorkConfigurator?.BeginReadOnlyUnitOfWork($"{typeof(TEntity).Name}-DeleteManyValidation"))
            {
                // When the validator supports batches, its result dictionary decides which
                // entities remain.
                if (EntityValidationService is IManyEntitiesValidationService<TEntity> validationService)
                {
                    IDictionary<TEntity, EntityValidationResult> validation = validationService.ValidateBeforeDeleteMany(entitiesToDelete);
                    failedToDeleteIds.AddRange(
                        validation.Where(x => x.Value.IsCritical)
                            .Select(x => x.Key.Id)
                    );
                    // The list is rebuilt from the dictionary's non-critical keys, so an entity
                    // the validator leaves out of the dictionary is neither deleted nor reported.
                    entitiesToDelete = validation.Where(x => !x.Value.IsCritical)
                                                 .Select(x => x.Key)
                                                 .ToList();
                }
                else
                {
                    // The fallback validates key by key. A validation exception counts as a
                    // failure for that key instead of aborting the batch.
                    foreach (var key in ids)
                    {
                        try
                        {
                            EntityValidationResult validationResult = EntityValidationService.ValidateBeforeDelete(key);
                            if (validationResult.IsCritical)
                            {
                                failedToDeleteIds.Add(key);
                                entitiesToDelete.Remove(entitiesToDelete.First(x => x.Id == key));
                            }
                        }
                        catch
                        {
                            failedToDeleteIds.Add(key);
                            // RemoveAll does not throw when no loaded entity has the key.
                            entitiesToDelete.RemoveAll(x => x.Id == key);
                        }
                    }
                }
            }



            // Deletion gets its own writable unit of work, opened after the read-only validation
            // one is disposed.
            using (UnitOfWorkConfigurator?.BeginUnitOfWork($"{typeof(TEntity).Name}-DeleteMany"))
            {
                if (EntityService is IManyEntitiesService<TEntity> manyEntitiesService)
                {
                    // The bulk path adds nothing to failedToDeleteIds; an exception from
                    // DeleteMany propagates out of the action.
                    manyEntitiesService.DeleteMany(entitiesToDelete);
                }
                else
                {

                    foreach (var entity in entitiesToDelete)
                    {
                        try
                        {
                            // The per-entity path records a false result or an exception and
                            // carries on, so one failure does not stop the remaining deletions.
                            if (!EntityService.Delete(entity))
                                failedToDeleteIds.Add(entity.Id);
                        }
                        catch (Exception e)
                        {
                            TorvaNiaEventSource.Log.Failure(Thread.CurrentPrincipal.GetCustomerId(), e);
                            failedToDeleteIds.Add(entity.Id);
                        }
                    }
                }
            }

            // An empty list means every remaining entity was deleted.
            return Ok(failedToDeleteIds);
        }

        /// <summary>
        /// Updates with a null Id, and those the caller may not Put, are dropped silently before
        /// the PutMany extension runs. The entities it returns are projected with Transform.
        /// </summary>
        protected IQueryable<TClientEntity> PutMany<TMassUpdate>(IReadOnlyCollection<TMassUpdate> massUpdates,
            Action<TEntity, TMassUpdate> updateLogic, params Type[] unitOfWorkExceptions)
            where TMassUpdate : IIdentifyableType
        {
            return Transform(this.PutMany(EntityService, EntityValidationService, UnitOfWorkConfigurator,
                massUpdates
                    .Where(x => x.Id != null)
                    .Where(x => Request.CheckAccess("Put", typeof(TEntity).Name, x.Id))
                    .ToList(), updateLogic, unitOfWorkExceptions));
        }
        /// <summary>
        /// Loads the current client entity, applies the JSON patch built from the request body,
        /// validates the result and hands it to Put, so access checks, validation and the update
        /// run just as for a full Put.
        /// </summary>
        protected virtual IHttpActionResult PatchEntityEndpoint(string key, ExpandoObject entity )
        {
            TClientEntity clientEntity;
            clientEntity = default(TClientEntity);
            TClientEntity entityToPatch = Transform(key);
            if (entityToPatch != null)
            {
                // The patch is applied to a deep copy, so the projected instance returned by
                // Transform stays untouched.
                clientEntity = ObjectDeepCopier.Default.Copy<TClientEntity>(entityToPatch);
            }
            else
            {
                // A missing entity is answered with 400 carrying the text "NotFound", not with a
                // 404 status.
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    {Content = new StringContent("NotFound")});
            }
            JsonPatchDocument<TClientEntity> patchDocument = GetJsonPatchDocument<TClientEntity>(entity);
            try
            {
                patchDocument.ApplyTo(clientEntity);
            }
            catch (JsonPatchException e)
            {
                // Patch errors such as a bad path are logged with the caller's customer id and
                // returned as 400 with the exception message.
                TorvaNiaEventSource.Log.Failure(Thread.CurrentPrincipal.GetCustomerId(), e);
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    {Content = new StringContent(e.Message)});
            }
            // Validate records errors for the patched object in ModelState, which Put then checks
            // through ThrowIfNotValid.
            Validate(clientEntity);
            return Put(key, clientEntity);
        }
    }
}
