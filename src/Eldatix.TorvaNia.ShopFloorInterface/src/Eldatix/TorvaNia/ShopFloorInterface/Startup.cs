/*
 * Sets up an ASP.NET Core web app that signs users in through one of several OpenID Connect
 * identity servers, each of which gets its own cookie scheme and OIDC scheme named after the
 * server's host. Two policy schemes decide on each request which host's pair to use, by matching
 * the request host against the configured server addresses. Cookie validation rejects a principal
 * whose customer claim differs from the first path segment. The OIDC events add tenant and theme
 * to the sign-in request, rewrite the return and logout addresses, and turn remote failures into
 * redirects that carry error and retry query parameters. ConfigureServices registers these
 * schemes, and Configure then places authentication in a pipeline where every route starts with a
 * customer segment.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure.Extensions.AspNetCore.DataProtection.Blobs;
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Eldatix.TorvaNia.Caching.Azure.Storage.Options;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Core;
using Eldatix.TorvaNia.Core.Classes;
using Eldatix.TorvaNia.Core.Helpers;
using Eldatix.TorvaNia.Core.Services;
using Eldatix.TorvaNia.ShopFloorInterface.Services;

namespace Eldatix.TorvaNia.ShopFloorInterface;

public class Startup
{
    private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
    private readonly CoreEventSource _logger;

    /// <summary>
    /// The injected logger is shared by the cookie managers, the ticket stores and every
    /// authentication event handler built in ConfigureServices.
    /// </summary>
    public Startup(Microsoft.Extensions.Configuration.IConfiguration configuration, CoreEventSource logger)
    {
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>
    /// Configures the services.
    /// </summary>
    /// <param name="services">The services.</param>
    public void ConfigureServices(IServiceCollection services)
    {
        // In Docker, the forwarded proto, for and host headers are applied, and the host header
        // name comes from the environment settings.
        if (EnvironmentSettings.Instance.IsDocker)
        {
            services.Configure<ForwardedHeadersOptions>(options =>
            {
                options.ForwardedHeaders = ForwardedHeaders.XForwardedProto | ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost;
                options.ForwardedHostHeaderName = EnvironmentSettings.Instance.ForwardedHostHeaderName;
                // Clearing both lists removes the default loopback-only restriction, so forwarded
                // headers from any upstream address are applied.
                options.KnownNetworks.Clear();
                options.KnownProxies.Clear();
            });
        }

        services
        .AddLocalization(
            options => { options.ResourcesPath = "Resources"; })
        .AddHttpClientProxy();

        AuthenticationBuilder authenticationBuilder;
        // Keys are kept in the blob "sfi-keys.xml" in container "protection-keys", under a fixed
        // application name, only when a blob connection string is set. Instances that share that
        // blob can then read each other's cookies. Without it, default key storage applies.
        // CreateIfNotExists runs synchronously, so unreachable storage throws at startup.
        if (!string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString))
        {
            var blobServiceClient = new BlobServiceClient(FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString);
            var blobContainerClient = blobServiceClient.GetBlobContainerClient("protection-keys");
            blobContainerClient.CreateIfNotExists();
            var blobClient = blobContainerClient.GetBlobClient("sfi-keys.xml");

            services.AddDataProtection()
                .PersistKeysToAzureBlobStorage(blobClient)
                .SetApplicationName("TorvaNia.ShopFloorInterface");
        }

        // These defaults name the two policy schemes added near the end of this method. The names
        // must stay in step with those registrations, or every authenticate, challenge and sign-in
        // call fails to find a scheme.
        authenticationBuilder = services.AddAuthentication(options =>
                {
                    options.DefaultScheme = "cookiesselectorscheme";
                    options.DefaultSignInScheme = "cookiesselectorscheme";
                    options.DefaultAuthenticateScheme = "oidcselectorscheme";
                    options.DefaultChallengeScheme = "oidcselectorscheme";
                });
        // Each identity server address registers a pair of schemes. For an address whose host is
        // h, they are "cookies-h" and "oidc-h", with the cookie ".AspNetCore.cookies-h". Two
        // addresses with the same host would register the same scheme name twice, and the
        // authentication options throw on that.
        foreach (var address in FrontEndApplicationConfiguration.Instance.AllIdentityServerBaseUris)
        {
            // A malformed address throws UriFormatException here and stops startup.
            var uri = new Uri(address);
            var scheme = "cookies-" + uri.Host;
            var cookieName = ".AspNetCore." + scheme;
            authenticationBuilder.AddCookie(scheme, options =>
            {
                options.Cookie.Name = cookieName;
                //Cookie manager handle the customer based path for cookie 
                options.CookieManager = new CustomCookieManager(_logger);
                // Use options when configuration based connection strings are available 
                if (!string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.RedisCacheConnectionString) && !string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString))
                {
                    // The ticket store is picked from configuration. Redis plus blob storage uses
                    // the hybrid store, blob alone uses the table store, and neither uses process
                    // memory. With the memory store, sessions are lost on restart and are not
                    // shared between instances, because the cookie carries only a key into the
                    // store.
                    options.SessionStore = new HybridRedisCacheTicketStore(new HybridRedisCacheOptions { Configuration = FrontEndApplicationConfiguration.Instance.RedisCacheConnectionString, StorageConfiguration = FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString }, _logger);
                }
                else if (!string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString))
                {
                    // Fallback to Azure table storage if no Redis connection is configured.
                    options.SessionStore = new AzureTableStorageCacheTicketStore(new AzureTableStorageCacheOptions { CreateTableIfNotExists = true, ExpiredItemsDeletionInterval = TimeSpan.FromMinutes(5), PartitionKey = "default", TableName = "SFIauthsessionstore".ToLowerInvariant(), ConnectionString = FrontEndApplicationConfiguration.Instance.AzureBlobConnectionString }, _logger);
                }
                else
                {
                    // Fallback to in-memory cache ticket store if neither Redis nor azure table storage is configured
                    options.SessionStore = new MemoryCacheStore(new MemoryCache(new MemoryCacheOptions()));
                }
                // A fixed 14-day lifetime with no sliding renewal, matching the ExpiresUtc set
                // when the ticket is received.
                options.SlidingExpiration = false;
                options.ExpireTimeSpan = TimeSpan.FromDays(14);
                options.Events = new CookieAuthenticationEvents
                {
                    OnValidatePrincipal = async context =>
                    {
                        // mitigate authentication cross site scripting by checking the controller cust_name and signin in user name and see if they match!
                        var path = context.Request.Path;
                        if (!string.IsNullOrEmpty(path) && !UriHelper.IsStaticFile(path))
                        {
                            var cust_name = context?.Principal?.FindFirstValue("cust_name") ?? context?.Principal?.FindFirst("name")?.Value?.Split("\\")?.FirstOrDefault();
                            if (string.IsNullOrEmpty(cust_name))
                            {
                                return;
                            }

                            // For a path of "/" there is no segment, so loginCust is null and
                            // never equals a non-empty cust_name, and the principal is rejected.
                            var loginCust = context.Request.Path.Value.Split("/", StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                            if (string.Equals(cust_name, loginCust, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return;
                            }

                            _logger.PrincipalRejectedCustomerMismatch(cust_name, context.Request.Path.Value, scheme);
                            // reject and sign out 
                            context.RejectPrincipal();
                            // The sign-out targets this host's concrete cookie scheme, captured
                            // for this loop pass, rather than the selector scheme.
                            await context.HttpContext.SignOutAsync(scheme);
                            return;
                        }

                        return;
                    }
                };
            });

            // The callback path includes the host so that each OIDC scheme answers on its own
            // path. UseTokenLifetime is false so that the cookie lifetime follows the 14-day
            // ExpiresUtc and not the token expiry.
            authenticationBuilder.AddOpenIdConnect("oidc-" + uri.Host, options =>
            {
                options.Authority = $"{address}/shopfloorinterfaceidentity/";
                options.RequireHttpsMetadata = uri.Scheme != Uri.UriSchemeHttp; // metadata and keys over https, unless the identity server itself is set at an http address
                options.SignedOutRedirectUri = $"{address}/ShopFloorInterface/";
                options.SignedOutCallbackPath = "/";
                options.CallbackPath = $"/{uri.Host}-signin-oidc";
                options.UseTokenLifetime = false;
                options.BackchannelHttpHandler = HttpClientProxyFactory.CreateHttpClientHandler();
                // The issuer list holds every configured server's address plus the path without
                // its trailing slash, so a token from any configured server passes issuer
                // validation in every OIDC scheme.
                options.TokenValidationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters
                {
                    ValidIssuers = FrontEndApplicationConfiguration.Instance.AllIdentityServerBaseUris.Select(x => x + "/shopfloorinterfaceidentity").ToArray()
                };
                options.Events = new OpenIdConnectEvents
                {
                    OnTicketReceived = async context =>
                    {
                        // IsPersistent false makes the cookie last only for the browser session,
                        // while the stored ticket still expires 14 days after sign-in.
                        context.Properties.IsPersistent = false;
                        context.Properties.ExpiresUtc = DateTime.UtcNow.AddDays(14);

                        var old = context.ReturnUri;
                        // do not persist unneccessary nonce to cookie which may cause CookieException if Persist is true and cookie becomes too big.
                        var clean = UriHelper.RemoveKnownQueryParameters(context.ReturnUri, address);
                        context.ReturnUri = clean;
                        _logger.ReturnUriChanged(old, clean);
                        await Task.CompletedTask;
                    },
                    OnTokenValidated = HandleTokenValidated,
                    OnRedirectToIdentityProvider = async context =>
                    {
                        // Only authentication requests get acr_values, in the form "tenant:<first
                        // path segment> theme:<theme>". The theme is the first UriThemes entry
                        // whose regex matches the full request URL. Failing that, it is the single
                        // brand when exactly one brand is configured, and otherwise Default. A
                        // path with no segment makes the [0] index throw.
                        if (context.ProtocolMessage.RequestType == OpenIdConnectRequestType.Authentication)
                        {
                            var url = RequestHelper.GetUri(context.Request).ToString();
                            var theme = FrontEndApplicationConfiguration.Instance.UriThemes?.FirstOrDefault(x => new Regex(x.UriPart, RegexOptions.IgnoreCase).IsMatch(url))?.Theme
                                        ?? (FrontEndApplicationConfiguration.Instance.Brands?.Count == 1 ? (TorvaNiaTheme)FrontEndApplicationConfiguration.Instance.Brands.Single() : TorvaNiaTheme.Default);
                            var tenant = context.Request.Path.Value.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[0];

                            context.ProtocolMessage.AcrValues = $"tenant:{tenant} theme:{theme}";
                            _logger.AcrValuesChanged(context.ProtocolMessage.AcrValues);

                            // this is used to pass sfi error to TorvaNiaIdentity!
                            if (context.Request.Query.TryGetValue("x-selvovel-error", out var sfiError))
                            {
                                context.ProtocolMessage.Error = sfiError;
                            }

                            // this is used to add prompt=login query parameter to bypass silent login when default correlation error is occured
                            if (context.Request.Query.TryGetValue("x-selvovel-login-retry", out var retryValue) && int.TryParse(retryValue, out var retryCount) && retryCount > 1)
                            {
                                context.ProtocolMessage.Prompt = "login";
                            }
                        }

                        // This runs for every redirect type, outside the authentication-only
                        // branch.
                        context.CleanOpenIdAuthenticationCookies(3);
                        await Task.CompletedTask;
                    },
                    OnRedirectToIdentityProviderForSignOut = async context =>
                    {
                        // Calculate the post logout redirect uri
                        if (context.ProtocolMessage.RequestType == OpenIdConnectRequestType.Logout && context.HttpContext.User.FindFirst("id_token") != null)
                        {
                            var hint = context.HttpContext.User.FindFirst("id_token").Value;
                            context.ProtocolMessage.IdTokenHint = hint;

                            context.ProtocolMessage.PostLogoutRedirectUri = context.ProtocolMessage.PostLogoutRedirectUri + context.Request.Path.Value.TrimStart('/').Replace(@"/Home/Logout", "");
                            _logger.PostLogoutRedirectUriChanged(context.ProtocolMessage.PostLogoutRedirectUri);

                            // With preservePath set and a referer under the computed logout
                            // redirect, the rest of the referer travels as
                            // "selvovel_redirect_path". For example, redirect R plus "c1" with
                            // referer R plus "c1/Orders/5" gives "/Orders/5". Replace removes
                            // every occurrence, not only the prefix.
                            if (context.Request.Query.ContainsKey("preservePath") && !string.IsNullOrEmpty(context.Request.Headers.Referer))
                            {
                                var refr = context.Request.Headers.Referer.ToString();
                                // The referer header is the page where sfi logout was called, add it to redirect path paramater if we are on the same site.
                                if (refr.StartsWith(context.ProtocolMessage.PostLogoutRedirectUri, StringComparison.OrdinalIgnoreCase))
                                {
                                    context.ProtocolMessage.Parameters["selvovel_redirect_path"] = refr.Replace(context.ProtocolMessage.PostLogoutRedirectUri, string.Empty, StringComparison.OrdinalIgnoreCase);
                                }
                            }

                            if (context.Request.Query.TryGetValue("x-selvovel-error", out var sfiError))
                            {
                                // when causing logout, SFI errors are transmitted here as a query parameter, so they can be added to the cookies!
                                context.ProtocolMessage.Error = sfiError;
                            }
                        }
                        await Task.CompletedTask;
                    },
                    OnRemoteFailure = async context =>
                    {
                        // OIDC and cookies authentication flow failures are catched here and rediect the /ShopFloorInterface/ with error paramters
                        _logger.Failure(context.Failure);
                        // Without a redirect URI the method returns without HandleResponse, so the
                        // middleware's default remote-failure handling takes over.
                        var old = context?.Properties?.RedirectUri;
                        if (string.IsNullOrEmpty(old))
                        {
                            _logger.RemoteAuthenticationFailedNoRedirectUrl();
                            return;
                        }

                        try
                        {
                            var uri = UriHelper.CreateRedirectUri(old, address);
                            _logger.RedirectUriChanged(old, uri);
                            // Extract the current customerId so login and logout call are redirected correctly. The first node in uri is always the particular region, the second the hash id for the customer - which can have variable length. The rest are variable path.
                            var nodes = new Uri(uri).Segments.Select(x => x.Trim('/')).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                            var region = nodes.FirstOrDefault();
                            var customerId = nodes.Skip(1).FirstOrDefault();
                            var customerCookieName = CustomCookieManager.GetCookieName(cookieName, region, customerId);
                            var hasAuthenticationCookie = context.Request?.Cookies?.ContainsKey(customerCookieName) ?? false;
                            if (hasAuthenticationCookie)
                            {
                                // The user might be authenticated, but not have permission to the page(s) requested, so return to last location without authentication error
                                // If we are failing authentication for this customer, they have clearly not signedIn yet, so attempts to redirect with error to region landing page
                                _logger.FoundAuthenticationCookie(customerCookieName);
                                await localRedirect(uri, context);
                                return;
                            }
                            // "Correlation failed." maps to CorrelationError or
                            // CloudCorrelationError, depending on the on-premise setting. Any
                            // other failure message is passed through as is.
                            var error = context.Failure?.Message == "Correlation failed." ? (FrontEndApplicationConfiguration.Instance.IsOnPremise ? "CorrelationError" : "CloudCorrelationError") : context.Failure?.Message;
                            // Retry counts run 1, 2, 1 and so on. A missing or unparsable value
                            // gives 1, a value of 1 becomes 2, and a value of 2 or more goes back
                            // to 1. Together with the prompt=login rule, this forces an
                            // interactive login on every second consecutive failure.
                            var retry = (QueryHelpers.ParseQuery(new Uri(uri).Query).TryGetValue("x-selvovel-login-retry", out var retryValue) && int.TryParse(retryValue, out var retryCount) && retryCount < 2 ? ++retryCount : 1).ToString();

                            var u = UriHelper.CreateRedirectUri(uri, address, null,
                                ("x-selvovel-error", error),
                                ("x-selvovel-login-retry", retry)
                            );
                            _logger.RedirectUriChanged(uri, u);
                            await localRedirect(u, context);
                            return;
                        }
                        catch (Exception e)
                        {
                            _logger.Failure(e);
                            await localRedirect(old, context);
                            return;
                        }

                        // HandleResponse marks the failure as handled after the redirect is
                        // written, so the middleware does not go on to its default failure
                        // handling.
                        async Task localRedirect(string url, RemoteFailureContext x)
                        {
                            _logger.RemoteAuthenticationRedirectToLoginPage(url);
                            x.Response.Redirect(url);
                            x.HandleResponse();
                            await Task.CompletedTask;
                        }
                    }
                };
                options.ClientId = "shop_floor_interface";
                options.ResponseType = "id_token token";

                options.Scope.Add("openid");
                options.Scope.Add("roles");
                options.Scope.Add("profile");
                options.Scope.Add("shop_floor_interface_api");
                options.Scope.Add("notification_api");
                options.Scope.Add("accessories_api");
                options.TokenValidationParameters.NameClaimType = "name";
                options.TokenValidationParameters.RoleClaimType = "role";
            });
        }
        // The health check path is sent to the primary identity server's scheme. Any other request
        // goes to the first configured address whose lowercase text contains the request host.
        // Because this is a substring match, list order decides between overlapping hosts, and
        // First throws when no address matches.
        authenticationBuilder.AddPolicyScheme("oidcselectorscheme", "Dynamic authentication oidc scheme based on application theme", options =>
        {
            options.ForwardDefaultSelector = context =>
            {
                var url = RequestHelper.GetUri(context.Request);

                // Do not forward health checks, boolean logical prevents app startup error when health check request comes from Kubernetes health probe pods. Returning correct url for now
                if (url?.ToString().ToLowerInvariant().Contains(@"health/check") == true)
                {
                    return $"oidc-{new Uri(FrontEndApplicationConfiguration.Instance.IdentityServerBaseUri).Host}";
                }

                _logger.RunningForwardingSelectorForUri("Oidc", url.ToString());

                var current = FrontEndApplicationConfiguration.Instance.AllIdentityServerBaseUris.First(x => x.ToLowerInvariant().Contains(url.Host.ToLowerInvariant()));
                return $"oidc-{new Uri(current).Host}";
            };
        });

        // The same matching rule as the OIDC selector, so one request always resolves cookie and
        // OIDC schemes of the same host.
        authenticationBuilder.AddPolicyScheme("cookiesselectorscheme", "Dynamic authentication cookie scheme based on application theme", options =>
        {
            options.ForwardDefaultSelector = context =>
            {
                var url = RequestHelper.GetUri(context.Request);

                // Do not forward health checks, boolean logical prevents app startup error when health check request comes from Kubernetes health probe pods. Returning correct url for now
                if (url?.ToString().ToLowerInvariant().Contains(@"health/check") == true)
                {
                    return $"cookies-{new Uri(FrontEndApplicationConfiguration.Instance.IdentityServerBaseUri).Host}";
                }

                _logger.RunningForwardingSelectorForUri("Cookies", url.ToString());

                var current = FrontEndApplicationConfiguration.Instance.AllIdentityServerBaseUris.First(x => x.ToLowerInvariant().Contains(url.Host.ToLowerInvariant()));
                return $"cookies-{new Uri(current).Host}";
            };
        });

        services.AddTransient<BackendClient>();
        services.AddTransient<RssFeedService>();
        // TryAdd keeps any IHttpContextAccessor that was registered earlier.
        services.TryAddSingleton<Microsoft.AspNetCore.Http.IHttpContextAccessor, Microsoft.AspNetCore.Http.HttpContextAccessor>();
        services.AddAuthorization(options =>
        {
            options.AddPolicy("AjaxRequirement", policy => policy.Requirements.Add(new AjaxRequirement()));
        });
        services.AddAntiforgeryCookiePolicy();
        services.AddMvc().AddViewLocalization().AddDataAnnotationsLocalization();

        // The health check endpoint is mapped to "/health/check" in Configure, the same path both
        // selectors test for.
        services.AddHealthChecks();
    }

    /// <summary>
    /// Configures the request pipeline: forwarded headers in Docker, localization, static files, then routing with
    /// authentication and authorization, the health check and the MVC routes. Every page lies under the customer's
    /// short name, the first segment of the path (e.g. /c1/Home/Index).
    /// </summary>
    /// <param name="app">The application builder.</param>
    public void Configure(IApplicationBuilder app)
    {
        // Forwarded headers must be applied first, so that the scheme and host seen by
        // localization, authentication and the selectors are the public ones.
        if (EnvironmentSettings.Instance.IsDocker)
        {
            _logger.UsingForwardedHeaders(EnvironmentSettings.Instance.ForwardedHostHeaderName);
            app.UseForwardedHeaders();
        }

        app.UseRequestLocalization();
        app.UseStaticFiles();
        // Authentication and authorization sit between routing and endpoints, so they see the
        // matched endpoint, and authorization runs only after the principal is set.
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapHealthChecks("/health/check");
            // The areas route is listed before the default route, so a second segment naming an
            // existing area is matched as an area first.
            endpoints.MapControllerRoute("areas", "{customer}/{area:exists}/{controller}/{action=Index}/{id?}");
            endpoints.MapControllerRoute("default", "{customer}/{controller=Home}/{action=Index}/{id?}");
        });
    }

    /// <summary>
    /// The access token is read as a JWT without validation, and only claim types the principal
    /// lacks are copied into its identity. Each added claim makes its type present, so the first
    /// value of each type wins: two "role" claims in the access token with none in the ID token add
    /// only the first. A missing or malformed access token makes ReadJwtToken throw.
    /// </summary>
    internal static Task HandleTokenValidated(TokenValidatedContext context)
    {
        var principal = context.Principal;
        var identity = principal.Identity as ClaimsIdentity;
        // read claims from the token
        var tokenClaims = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(context.ProtocolMessage.AccessToken).Claims.ToArray();
        foreach (var claim in tokenClaims)
        {
            if (!principal.HasClaim(x => x.Type == claim.Type))
            {
                identity.AddClaim(new Claim(claim.Type, claim.Value));
            }
        }

        // customername comes from the identity provider claims
        context.HttpContext.Items.Add("cust_name", principal.Claims.First(x => x.Type == "cust_name").Value);

        // The raw tokens are stored as claims so the sign-out handler can send the ID token as a
        // hint, and they are kept in the cookie ticket with the rest of the principal.
        if (!principal.HasClaim(x => x.Type == "id_token"))
        {
            identity.AddClaim(new Claim("id_token", context.ProtocolMessage.IdToken));
        }

        if (!principal.HasClaim(x => x.Type == "access_token"))
        {
            identity.AddClaim(new Claim("access_token", context.ProtocolMessage.AccessToken));
        }
        // The handler replaces the context principal with a new ClaimsPrincipal built from the
        // updated one.
        context.Principal = new ClaimsPrincipal(principal);
        return Task.CompletedTask;
    }
}
