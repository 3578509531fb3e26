/*
 * Gives subclasses two anonymous health endpoints that each log their call: Check returns the
 * application version with 200, while WarmUpCheck answers with a custom status code instead of
 * 200.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Application;
using System;
using System.Net;
using System.Web.Http;

namespace Eldatix.TorvaNia.Application
{
    public abstract class HealthController : ApiController
    {
        /// <summary>
        /// A status code outside HttpStatusCode's named values; derived controllers return it
        /// through WarmUpOk.
        /// </summary>
        private const HttpStatusCode WarmUpOkStatusCode = (HttpStatusCode)222;

        /// <summary>
        /// The logged name uses the concrete subclass type, so a derived controller appears as its
        /// own class name followed by .Check.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public virtual IHttpActionResult Check([FromUri] bool strongCheck = false)
        {
            TorvaNiaEventSource.Log.HealthCheckMethodCalled($"{this.GetType().Name}.{nameof(Check)}");

            return Ok(new { Version = ApplicationConfiguration.GetApplicationVersion() });
        }

        [AllowAnonymous]
        [HttpGet]
        public virtual IHttpActionResult WarmUpCheck()
        {
            TorvaNiaEventSource.Log.HealthCheckMethodCalled($"{GetType().Name}.{nameof(WarmUpCheck)}");

            return WarmUpOk();
        }

        /// <summary>
        /// Lets overriding WarmUpCheck implementations return the same warm-up status.
        /// </summary>
        protected IHttpActionResult WarmUpOk()
        {
            return StatusCode(WarmUpOkStatusCode);
        }
    }
}
