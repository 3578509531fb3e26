/*
 * Reports whether any customer settings row exists in the database: an anonymous GET answers 404
 * when the customer settings view is empty and 200 otherwise.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Application;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public class AccessControlDailyUseHealthController : HealthController
    {
        private readonly AccessControlDailyUseDbContext _dbContext;

        public AccessControlDailyUseHealthController(AccessControlDailyUseDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [AllowAnonymous]
        [HttpGet]
        public IHttpActionResult HasCustomer()
        {
            // The CustomerId dynamic filter is switched off and its scoped parameter cleared so
            // that Any() looks at rows of every customer, not only the current one.
            _dbContext.DisableFilter("CustomerId");
            _dbContext.SetFilterScopedParameterValue("CustomerId", (Func<object>)null);

            IHttpActionResult result;

            if (!_dbContext.Set<CustomerSettingsView>().Any())
            {
                result = NotFound();
                return result;
            }

            result = Ok();
            return result;
        }
    }
}
