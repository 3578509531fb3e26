// Stand-in for Microsoft.Owin.Security.OAuth's bearer provider (not the real library).
namespace Microsoft.Owin.Security.OAuth
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Where the bearer authentication asks for the token of a request: a provider may set <see cref="Token"/>.
    /// </summary>
    public class OAuthRequestTokenContext
    {
        public OAuthRequestTokenContext(IOwinContext context, string token)
        {
            OwinContext = context ?? throw new ArgumentNullException(nameof(context));
            Token = token;
        }

        public IOwinContext OwinContext { get; }

        public IOwinRequest Request => OwinContext.Request;

        public string Token { get; set; }
    }

    public class OAuthBearerAuthenticationProvider
    {
        public Func<OAuthRequestTokenContext, Task> OnRequestToken { get; set; } = context => Task.FromResult<object>(null);

        public virtual Task RequestToken(OAuthRequestTokenContext context) => OnRequestToken(context);
    }
}
