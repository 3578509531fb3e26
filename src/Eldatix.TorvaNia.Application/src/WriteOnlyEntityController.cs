namespace Eldatix.TorvaNia.Application
{
    using System.Net;
    using System.Net.Http;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Domain.Services.Validation;

    /// <summary>
    /// Represents a write only controller.
    /// </summary>
    /// <typeparam name="TEntity">Entity for which to apply write only controller acccess.</typeparam>
    public abstract class WriteOnlyEntityController<TEntity> : ODataControllerEx
        where TEntity : class, IEntity
    {
        /// <summary>
        /// The entity service.
        /// </summary>
        protected readonly IEntityService<TEntity> EntityService;

        /// <summary>
        /// The validation service.
        /// </summary>
        protected readonly IEntityValidationService<TEntity> ValidationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteOnlyEntityController{TEntity}"/> class.
        /// </summary>
        /// <param name="entityService">The entity service.</param>
        /// <param name="validationService">The validation service.</param>
        protected WriteOnlyEntityController(
            IEntityService<TEntity> entityService,
            IEntityValidationService<TEntity> validationService)
        {
            this.EntityService = entityService;
            this.ValidationService = validationService;
        }

        /// <summary>
        /// Adds this instance.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>Status code and value.</returns>
        [HttpPost]
        public virtual IHttpActionResult Post([FromBody] TEntity entity)
        {
            // The check tests the runtime instance, so a null body skips it. Only
            // IAuthorizedEntity entities need "Post" access.
            if (entity is IAuthorizedEntity && !this.Request.CheckAccess("Post", typeof(TEntity).Name))
            {
                return this.StatusCode(HttpStatusCode.Forbidden);
            }

            // Permission is checked before model validation, so a forbidden caller gets 403 even
            // when the body is invalid.
            if (!this.ModelState.IsValid)
            {
                return this.BadRequest(this.ModelState);
            }

            var validationResult = this.ValidationService.ValidateBeforeAdd(entity);
            if (validationResult.IsCritical)
            {
                // Critical results go back as 400 with the result's text. Non-critical ones do not
                // stop the add.
                return this.BadRequest(validationResult.ToString());
            }

            this.EntityService.Add(entity);

            // Returns the same instance that was passed to Add.
            return this.Created(entity);
        }

        /// <summary>
        /// Updates the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>Status code and value.</returns>
        [HttpPut]
        public virtual IHttpActionResult Put([FromODataUri] string key, TEntity entity)
        {
            // Access is checked against the key from the URI, not against any key inside the body.
            if (entity is IAuthorizedEntity && !this.Request.CheckAccess("Put", typeof(TEntity).Name, key))
            {
                return this.StatusCode(HttpStatusCode.Forbidden);
            }

            if (!this.ModelState.IsValid)
            {
                return this.BadRequest(this.ModelState);
            }

            var validationResult = this.ValidationService.ValidateBeforeUpdate(key, entity);
            if (validationResult.IsCritical)
            {
                return this.BadRequest(validationResult.ToString());
            }

            // The key is passed alongside the entity, and false from Update is answered with 404.
            if (!this.EntityService.Update(entity, key))
            {
                return this.NotFound();
            }

            return this.Ok(entity);
        }
    }
}
