namespace Eldatix.TorvaNia.Application
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Owin;

    /// <summary>
    /// The <see cref="QueryStringBearerTokenPreventionOwinMiddleware"/> middleware prevents an external client
    /// from connecting to SmartHub's SignalR endpoint by using the LR 'token' query string parameter approach.
    /// </summary>
    /// <seealso cref="Microsoft.Owin.OwinMiddleware" />
    public class QueryStringBearerTokenPreventionOwinMiddleware :
        OwinMiddleware
    {
        /// <summary>
        /// The key.
        /// </summary>
        private readonly string _key;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStringBearerTokenPreventionOwinMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        public QueryStringBearerTokenPreventionOwinMiddleware(OwinMiddleware next)
            : this(next, "token")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStringBearerTokenPreventionOwinMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next OWIN middleware.</param>
        /// <param name="key">The query string key that actuates the middleware.</param>
        public QueryStringBearerTokenPreventionOwinMiddleware(OwinMiddleware next, string key)
            : base(next)
        {
            this._key = key;
        }

        /// <summary>
        /// Process an individual request.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The task.</returns>
        public override Task Invoke(IOwinContext context)
        {
            // Only the presence of the key is tested, not its value. Requests without the key
            // always pass through.
            if (context.Request.Query.Get(this._key) != null)
            {
                // Only paths containing "/negotiate" are blocked. With the key present, every
                // other path still reaches the next middleware.
                if (context.Request.Path.Value?.IndexOf("/negotiate", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Ends the request with 401 and does not call the next middleware, so nothing
                    // later in the pipeline runs for it.
                    context.Response.StatusCode = 401;
                    return Task.CompletedTask;
                }
            }

            return this.Next?.Invoke(context);
        }
    }
}
