/*
 * Base OData controller for lookup entities backed by an ILookupRepository. It serves single-key
 * reads and a queryable collection. It also returns translations after setting the thread's UI
 * culture from the user's locale, then the Accept-Language header, then en-US, in that order.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;

namespace Eldatix.TorvaNia.Application 
{
    /// <summary>
    /// Server side controller for Lookup entities
    /// </summary>
    public abstract class LookupsController : ODataControllerEx
    {
        private readonly ILookupRepository _repository;

        /// <summary>
        /// Server side controller for Lookup entities
        /// </summary>
        /// <param name="repository"></param>
        protected LookupsController(ILookupRepository repository)
        {
            _repository = repository;
        }

        [HttpGet]
        [EnableQuery]
        public virtual IHttpActionResult Get([FromODataUri] string key)
        {
            // Takes the first entry in the repository query whose Id equals the key; no match
            // returns 404.
            var item = _repository.Get().FirstOrDefault(x => x.Id == key);
            if (item == null)
                return this.NotFound();

            return this.Ok(item);
        }

        [HttpGet]
        [EnableQuery]
        public virtual IQueryable<Lookup> Get(ODataQueryOptions queryOptions = null)
        {
            // Returns the query unexecuted, so EnableQuery applies the OData filtering and paging
            // to it.
            return _repository.Get();
        }

        [HttpGet]
        public virtual IEnumerable<LookupTranslations> Translations()
        {
            // Runs first so the UI culture is already set when GetTranslations executes.
            EnsureLanguageLocale();
            return _repository.GetTranslations();
        }

        private void EnsureLanguageLocale()
        {
            // Takes the first Accept-Language entry in listed order, ignoring quality weights. A
            // user locale always wins over the header, and the header wins over en-US.
            var language = User?.GetLocale() ?? Request?.Headers.AcceptLanguage.FirstOrDefault()?.Value ?? "en-US";
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
        }
    }
}
