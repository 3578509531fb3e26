using System;
using System.Linq;
using IdentityServer4;
using IdentityServer4.Contrib.RedisStore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    internal static class IdentityServerBuilderExtensions
    {
        /// <summary>
        /// With scaling and a Redis connection, the persisted grants and the identity server's
        /// caches are shared in Redis; otherwise both stay in this process's memory.
        /// </summary>
        public static IIdentityServerBuilder AddCachingAndStore(this IIdentityServerBuilder builder, IIdentityServerModuleSettings settings)
        {
            if (settings.Scalability?.SupportScalling == true && !string.IsNullOrEmpty(settings.Scalability.RedisCacheConnectionString))
            {
                return builder
                    .AddOperationalStore(options => options.RedisConnectionString = settings.Scalability.RedisCacheConnectionString)
                    .AddRedisCaching(options => options.RedisConnectionString = settings.Scalability.RedisCacheConnectionString);
            }

            return builder
                .AddInMemoryPersistedGrants()
                .AddInMemoryCaching();
        }

        /// <summary>
        /// The cache storage that AddCachingAndDataProtection registered (Redis or Azure tables)
        /// needs no request handling; without scaling there is none.
        /// </summary>
        public static IApplicationBuilder UseCacheStorage(this IApplicationBuilder app, IIdentityServerModuleSettings settings)
        {
            return app;
        }

        /// <summary>
        /// One OpenID Connect scheme per Azure AD B2C policy (sign-in and password reset, per
        /// brand), named by the lower-cased policy id; none unless the B2C settings are complete.
        /// </summary>
        public static AuthenticationBuilder AddAzureB2C(this AuthenticationBuilder builder, IIdentityServerModuleSettings settings)
        {
            var azureB2C = settings.AzureB2C;
            if (azureB2C?.IsValid() != true)
            {
                return builder;
            }

            var brands = Enum.GetValues(typeof(TorvaNiaBrand)).Cast<TorvaNiaBrand>().ToArray();
            var policies = brands.Select(azureB2C.GetSignInPolicyId)
                .Concat(string.IsNullOrEmpty(azureB2C.PasswordResetPolicyId) ? Array.Empty<string>() : brands.Select(azureB2C.GetPasswordResetPolicyId).Append(azureB2C.PasswordResetPolicyId))
                .Select(x => x.ToLower())
                .Distinct();

            foreach (var policy in policies)
            {
                builder.AddOpenIdConnect(policy, options =>
                {
                    options.Authority = $"{azureB2C.Authority.TrimEnd('/')}/{policy}/v2.0";
                    options.ClientId = azureB2C.ClientId;
                    options.ClientSecret = azureB2C.ClientSecret;
                    options.CallbackPath = $"/signin-{policy}";
                    options.SignedOutCallbackPath = $"/signout-{policy}";
                    options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;
                    options.ResponseType = "id_token";
                });
            }

            return builder;
        }
    }
}
