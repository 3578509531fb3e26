namespace Eldatix.TorvaNia.Application
{
    using Microsoft.Owin;
    using System.Threading.Tasks;
    using System.Web;

    /// <summary>
    /// Owin middleware to enable QS token for LR impersonation as long as the request Query has the key specified in constructor (defaulted to "token").
    /// </summary>
    /// <seealso cref="Microsoft.Owin.OwinMiddleware" />
    public class QueryStringBearerTokenAuthenticatonOwinMiddleware :
        OwinMiddleware
    {
        /// <summary>
        /// The key.
        /// </summary>
        private readonly string _key;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStringBearerTokenAuthenticatonOwinMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        public QueryStringBearerTokenAuthenticatonOwinMiddleware(OwinMiddleware next)
            : this(next, "token")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStringBearerTokenAuthenticatonOwinMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        /// <param name="key">The key.</param>
        public QueryStringBearerTokenAuthenticatonOwinMiddleware(OwinMiddleware next, string key)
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
            // A non-empty value such as ?token=abc becomes the header "Authorization: Bearer abc".
            // This middleware must sit before bearer authentication in the pipeline, or the header
            // arrives too late to be read. Empty or absent values leave the request untouched.
            var token = context.Request.Query.Get(this._key);
            if (!string.IsNullOrEmpty(token))
            {
                context.Request.Headers.Add("Authorization", new[] { "Bearer " + token });
            }

            // The token also stays in the query string, and the request continues down the
            // pipeline either way.
            return this.Next?.Invoke(context);
        }
    }
}
