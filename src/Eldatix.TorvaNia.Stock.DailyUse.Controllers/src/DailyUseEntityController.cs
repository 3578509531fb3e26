/*
 * Exposes an OData endpoint where per-device "daily use" records sit over a set of base entities,
 * so that reads return the base entities merged with their daily-use views. Writes first convert
 * the incoming view into a daily-use entity with the service's Transform and then validate it, and
 * responses convert the stored entity back to a view. Put and Delete first look for an existing
 * daily-use record with the key. If none exists, they fall back to the base entity or its view and
 * create a new daily-use record for it. Subclasses choose the permission resource and may turn on
 * an authorization check for the writing actions.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    /// <summary>
    /// TEntity is the base type being overlaid, TDailyUseEntity the stored overlay and TEntityView
    /// the shape clients read and send.
    /// </summary>
    public abstract class DailyUseEntityController<TDailyUseEntity, TEntity, TEntityView> : ODataController
        where TDailyUseEntity : DailyUseEntity
        where TEntity : Entity
        where TEntityView : IAuthorizedViewEntity
    {
        protected readonly IDailyUseEntityService<TDailyUseEntity, TEntityView> Service;
        protected readonly IEntityValidationService<TDailyUseEntity> ValidationService;
        /// <summary>
        /// Used only by Put, to tell whether a key names a base entity that has no daily-use record
        /// yet.
        /// </summary>
        protected readonly IEntityService<TEntity> EntityService;

        /// <summary>
        /// All permission checks pass this single resource name, which by default is the base
        /// entity's type name.
        /// </summary>
        protected virtual string Resource => typeof (TEntity).Name;

        /// <summary>
        /// While this returns null, Post, Put and Delete run with no authorization check at all; a
        /// subclass returns a non-null value to turn the check on.
        /// </summary>
        protected virtual string UpdateActionPermissionCheck => null;

        protected DailyUseEntityController(
            IDailyUseEntityService<TDailyUseEntity, TEntityView> service,
            IEntityValidationService<TDailyUseEntity> validationService,
            IEntityService<TEntity> entityService)
        {
            this.Service = service;
            this.ValidationService = (IEntityValidationService<TDailyUseEntity>) validationService;
            this.EntityService = entityService;
        }

        [EnableQuery]
        [HttpGet]
        public IQueryable<TEntityView> Get(ODataQueryOptions options = null)
        {
            // A failed check throws, so the caller gets a 403 with a plain "Forbidden" body and no
            // query is run.
            if (!Request.CheckAccess(nameof (Get), new string[1]
            {
                this.Resource
            }))
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = (HttpContent) new StringContent("Forbidden")
                });
             // The result is scoped to the calling device's id, so the same key can map to
             // different views on different devices.
             return this.Service.GetEntitiesIncludedViews(this.Request.GetDeviceId());
        }

        [EnableQuery]
        [HttpGet]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            // Going through Get() applies the same access check and device scope; SingleOrDefault
            // throws if two views share this key.
            var result = this.Get().SingleOrDefault(instance => instance.Id == key);

            if (result == null)
                return (IHttpActionResult) this.NotFound();
            else
                return (IHttpActionResult) this.Ok<TEntityView>(result);
        }

        [HttpPost]
        public virtual IHttpActionResult Post([FromBody] TEntityView entity)
        {
            var updateActionPermissionCheck = UpdateActionPermissionCheck;
            if (updateActionPermissionCheck != null)
                this.Request.ThrowIfAuthorizationRequired(updateActionPermissionCheck, new string[1]
                {
                    this.Resource
                });
            if (!this.ModelState.IsValid)
                return (IHttpActionResult) this.BadRequest(this.ModelState);
            // The entity is validated and stored, and the Created response carries it converted
            // back into a view.
            TDailyUseEntity dailyUseEntity = this.Service.Transform(entity);
            var entityValidationResult = this.ValidationService.ValidateBeforeAdd(dailyUseEntity);
            if (entityValidationResult.IsCritical)
                return this.BadRequest(entityValidationResult.ToString());
            this.Service.Add(dailyUseEntity);
            return (IHttpActionResult) this.Created<TEntityView>(this.Service.Transform(dailyUseEntity));
        }

        [HttpPut]
        public virtual IHttpActionResult Put([FromODataUri] string key, TEntityView entity)
        {
            var updateActionPermissionCheck = UpdateActionPermissionCheck;
            if (updateActionPermissionCheck != null)
                this.Request.ThrowIfAuthorizationRequired(updateActionPermissionCheck, new string[1]
                {
                    this.Resource
                });
            if (!this.ModelState.IsValid)
                return (IHttpActionResult) this.BadRequest(this.ModelState);
            TDailyUseEntity dailyUse = this.Service.Transform(entity);

            // This is an upsert by key: an existing daily-use record is updated, and a base entity
            // with no record gets a new one. For example, key "A" with only a base entity goes to
            // ValidateAndAdd and returns 200.
            if ((this.Service.Get().FirstOrDefault(_ => _.Id == key)) != (TDailyUseEntity)null)
                return (IHttpActionResult)this.ValidateAndUpdate(key, dailyUse);

            if ((this.EntityService.Get().FirstOrDefault(_ => _.Id == key)) != (TEntity)null)
                return (IHttpActionResult)this.ValidateAndAdd(dailyUse);

            return (IHttpActionResult)this.NotFound();
        }

        [HttpDelete]
        public virtual IHttpActionResult Delete([FromODataUri] string key)
        {
            var updateActionPermissionCheck = UpdateActionPermissionCheck;
            if (updateActionPermissionCheck != null)
                this.Request.ThrowIfAuthorizationRequired(updateActionPermissionCheck, new string[1]
                {
                    this.Resource
                });

            // If a daily-use record exists, it is removed outright, which leaves the base entity
            // visible again.
            if (this.Service.Get().FirstOrDefault(_ => _.Id == key) != (TDailyUseEntity)null)
                 return (IHttpActionResult)this.ValidateAndDelete(key);

            TEntityView result = (TEntityView)this.Service.GetEntitiesViews(this.Request.GetDeviceId()).FirstOrDefault(_ => _.Id == key);

            if (result != null)
            {
                TDailyUseEntity dailyUse = this.Service.Transform(result);
                // If the key names only a base entity, no row is removed; a new daily-use record
                // marked deleted is added for this device to hide it.
                dailyUse.IsDeleted = true;
                return (IHttpActionResult) this.ValidateAndAdd(dailyUse);
            }

            return (IHttpActionResult) this.NotFound();
        }

        protected IHttpActionResult ValidateAndDelete(string key)
        {
            var entityValidationResult = this.ValidationService.ValidateBeforeDelete(key);
            if (entityValidationResult.IsCritical)
                return this.BadRequest(entityValidationResult.ToString());
             // A false result from Delete becomes a 404 even though validation passed.
             if (!this.Service.Delete(key))
                return (IHttpActionResult) this.NotFound();
            else
                return (IHttpActionResult) this.StatusCode(HttpStatusCode.NoContent);
        }

        protected IHttpActionResult ValidateAndAdd(TDailyUseEntity assignment)
        {
            var entityValidationResult = this.ValidationService.ValidateBeforeAdd(assignment);
            if (entityValidationResult.IsCritical)
                return this.BadRequest(entityValidationResult.ToString());
            this.Service.Add(assignment);
            // Unlike Post, this returns 200 instead of 201, because Put and Delete also use it.
            return (IHttpActionResult) this.Ok<TEntityView>(this.Service.Transform(assignment));
        }

        protected IHttpActionResult ValidateAndUpdate(string key, TDailyUseEntity assignment)
        {
            var entityValidationResult = this.ValidationService.ValidateBeforeUpdate(key, assignment);
            if (entityValidationResult.IsCritical)
                return this.BadRequest(entityValidationResult.ToString());
            // The key is passed separately from the entity, so the service decides which record is
            // replaced.
            if (!this.Service.Update(assignment, key))
                return (IHttpActionResult) this.NotFound();
            else
                return (IHttpActionResult) this.Ok<TEntityView>(this.Service.Transform(assignment));
        }
    }
}
