/*
 * Serves OData reads for one entity type: a filtered list, a single item by key, and a POST that
 * fetches many items by id. Each path first checks the read permission, which defaults to "Get",
 * then calls the validation service and turns a critical result into 400, and only then queries
 * Service.Get(). Subclasses supply both services through the constructor and may override the
 * virtual endpoints. GetByIds can also return stub entities for ids the caller may not read.
 */
namespace Eldatix.TorvaNia.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Query;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Domain.Services.Validation;

    /// <summary>
    /// The Read Only controller for entities.
    /// </summary>
    /// <typeparam name="TEntity">The corresponding generic type.</typeparam>
    public abstract class ReadOnlyEntityController<TEntity> : ODataControllerEx
        where TEntity : class, IIdentifyableType, new()
    {
        /// <summary>
        /// Looked up once for each closed generic type; it is null when TEntity has no public
        /// property named Version.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo _versionProperty = typeof(TEntity).GetProperty("Version");
        /// <summary>
        /// Only an int? Version is set to 0 on stubs; a Version of any other type is left unset.
        /// </summary>
        private static readonly bool _versionPropertyIsNullableInt = _versionProperty != null && _versionProperty.PropertyType == typeof(int?);

        /// <summary>
        /// The service.
        /// </summary>
        protected readonly IReadOnlyService<TEntity> Service;

        /// <summary>
        /// The validation service.
        /// </summary>
        protected readonly IEntityValidationService<TEntity> ValidationService;

        /// <summary>
        /// The read permission.
        /// </summary>
        protected readonly string _readPermission;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyEntityController{TEntity}"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="validationService">The validation service.</param>
        /// <param name="readPermission">The read permission.</param>
        protected ReadOnlyEntityController(
            IReadOnlyService<TEntity> service,
            IEntityValidationService<TEntity> validationService,
            string readPermission = "Get")
        {
            this.Service = service;
            this.ValidationService = validationService;
            this._readPermission = readPermission;
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>This instance.</returns>
        [EnableQuery(MaxExpansionDepth = 9, MaxNodeCount = 1000)]
        public virtual IQueryable<TEntity> Get(ODataQueryOptions options = null)
        {
            return this.GetEntities();
        }

        /// <summary>
        /// Gets the entities.
        /// </summary>
        /// <returns>The entities.</returns>
        protected virtual IQueryable<TEntity> GetEntities()
        {
            // The list check applies only when TEntity implements IAuthorizedEntity and checks the
            // type without a key; other types go straight to validation.
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !this.Request.CheckAccess(this._readPermission, typeof(TEntity).Name))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(HttpStatusCode.Forbidden.ToString())
                });
            }

            var validationResult = this.ValidationService.ValidateBeforeGet();
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });
            }

            // The query is returned unmaterialized, so EnableQuery on Get can apply $filter,
            // $expand and similar options within depth 9 and 1000 nodes.
            return this.Service.Get();
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Status code and value.</returns>
        [EnableQuery(MaxExpansionDepth = 9)]
        public virtual IHttpActionResult Get([FromODataUri]string key)
        {
            return this.Ok(this.GetEntity(key));
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The entity with the corresponding key.</returns>
        /// <exception cref="HttpResponseException">Thrown if a Lack of permission, ValidationCritical or NotFound.</exception>
        protected TEntity GetEntity(string key)
        {
            // This check passes the key, so access is judged per entity; a denial throws a bare
            // 403 with no body.
            if (typeof(IAuthorizedEntity).IsAssignableFrom(typeof(TEntity)) &&
                !this.Request.CheckAccess(this._readPermission, typeof(TEntity).Name, key))
            {
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var validationResult = this.ValidationService.ValidateBeforeGet(key);
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });
            }

            // SingleOrDefault throws if two entities share the key; no match leads to the 404
            // below.
            var item = this.Service.Get().SingleOrDefault(s => s.Id == key);
            if (item == null)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }

            return item;
        }

        /// <summary>
        /// Gets the datas by key.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The entiteis by key.</returns>
        [HttpPost]
        [EnableQuery(MaxExpansionDepth = 9, MaxNodeCount = 1000)]
        public virtual IQueryable<TEntity> GetByIds(ODataActionParameters parameters)
        {
            var validationResult = this.ValidationService.ValidateBeforeGet();
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                });
            }

            // The HashSet drops duplicates, so keys ["a","a"] are checked and returned once.
            var idsHash = new HashSet<string>(parameters["keys"] as IEnumerable<string>);

            bool includeRestricted = false;
            if (parameters.ContainsKey("includeRestricted"))
            {
                // The cast needs a bool value; when the parameter is absent, restricted ids are
                // simply left out.
                includeRestricted = (bool)parameters["includeRestricted"];
            }


            List<TEntity> restrictedEntities = new List<TEntity>();
            HashSet<string> restrictedIds = new HashSet<string>();
            // Iterating over a ToArray snapshot lets the loop remove denied keys from idsHash
            // safely.
            foreach (var key in idsHash.ToArray())
            {
                // Unlike Get, this checks every key whatever the entity type implements.
                if (!this.Request.CheckAccess(this._readPermission, typeof(TEntity).Name, key))
                {
                    if (includeRestricted)
                    {
                        restrictedIds.Add(key);
                    }
                    // Denied ids leave the set, so the query below never loads their stored data.
                    idsHash.Remove(key);
                }
            }

            if (includeRestricted)
            {
                foreach (var restrictedId in restrictedIds)
                {
                    // A stub carries only the Id, plus Version 0 where that applies. For keys
                    // ["a","b"] with "b" denied and includeRestricted true, the result is stored
                    // "a" plus a stub whose Id is "b".
                    var entity = new TEntity()
                    {
                        Id = restrictedId
                    };
                    if (_versionPropertyIsNullableInt)
                    {
                        _versionProperty.SetValue(entity, 0);
                    }

                    restrictedEntities.Add(entity);
                }

                // AsEnumerable loads the filtered rows first, so the in-memory stubs are appended
                // to the loaded results rather than to the data-source query. EnableQuery then
                // works on the combined in-memory sequence.
                return this.Service.Get()
                    .Where(entity => idsHash.Contains(entity.Id))
                    .AsEnumerable()
                    .Concat(restrictedEntities)
                    .AsQueryable();
            }

            // Stays a data-source query, and the ids removed above are simply absent from the
            // result.
            return this.Service.Get().Where(entity => idsHash.Contains(entity.Id));
        }
    }
}
