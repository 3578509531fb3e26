/*
 * Plugs the store module into the host's OWIN pipeline. It first builds the Web API configuration
 * from the context's storage manager and settings. It then adds bearer-token validation, but only
 * when the "requireToken" setting is true.
 */
using System.IdentityModel.Tokens;
using System.Web.Http;
using IdentityServer3.AccessTokenValidation;
using Owin;
using Eldatix.CD.Module.Context;
using Eldatix.CD.Module.Owin;
using Eldatix.CD.Storage;

namespace Eldatix.AP.Store.Module
{
    public sealed class APStoreEntryPoint : CDOwinModuleEntryPoint
    {
        protected override void ConfigureWebApi(IAppBuilder app, HttpConfiguration config)
        {
            var httpConfiguration = new APStoreHttpConfiguration(Context.GetRequiredService<ICDStorageManager>());
            httpConfiguration.Configure(config, Context.RequiredSettings, Context.Settings);

            SetSts(app);
        }

        /// <summary>
        /// Configure authentication against sts
        /// </summary>
        /// <param name="app"></param>
        private static void SetSts(IAppBuilder app)
        {
            // bool.Parse ignores case and accepts only true or false, so any other value stops
            // start-up with a FormatException.
            if (!bool.Parse(CDModuleContext.Current.Settings["requireToken"]))
            {
                return;
            }

            // Clearing the map keeps claim names exactly as they appear in the incoming JWT,
            // instead of mapping them to long claim-type URIs.
            JwtSecurityTokenHandler.InboundClaimTypeMap.Clear();
             
            // Tokens must carry the "write" scope, and the client secret falls back to a literal
            // when the setting is absent.
            var options = new IdentityServerBearerTokenAuthenticationOptions
            {
                Authority = CDModuleContext.Current.Settings["ADSStsUri"],
                RequiredScopes = new string[] { "write" },
                ClientId = "write",
                ClientSecret = CDModuleContext.Current.Settings.TryGetValue("ADSStsClientSecret", out var clientSecret) ? clientSecret : "secret"
            };

            app.UseIdentityServerBearerTokenAuthentication(options);
        }
    }
}
