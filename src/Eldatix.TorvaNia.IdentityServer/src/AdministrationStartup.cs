/*
 * Configures the administration host of the identity server, deciding from settings whether it
 * sits behind a reverse proxy, which database and storage to use, and how tokens are issued and
 * validated. The static Settings property must be assigned before the host builds this class. The
 * constructor reads proxy flags from it, ConfigureServices registers every service from it, and
 * Configure then builds the request pipeline in a fixed order.
 */
using System;
using System.Net.Http;
using Azure.Core;
using Azure.Storage.Blobs;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data;
using Eldatix.TorvaNia.IdentityServer.Data.Administration;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using Eldatix.TorvaNia.IdentityServer.Services;
using Eldatix.TorvaNia.IdentityServer.Services.Administration;
using Eldatix.TorvaNia.IdentityServer.Services.Licensing;
using Eldatix.TorvaNia.IdentityServer.Services.Storage;

namespace Eldatix.TorvaNia.IdentityServer
{
    public sealed class AdministrationStartup
    {
        private static string InstanceUri => $"{Settings.IdentityBaseUri}/{Settings.IdentityUrlPath}";
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly bool _useForwardedHeaders;
        private readonly bool _reverseProxyIsHttp;

        public AdministrationStartup(
            IWebHostEnvironment env)
        {
           _webHostEnvironment = env;
            // True when running in Docker or when a reverse proxy URI is set. A null Settings
            // yields a null URI, so only the Docker flag counts.
            _useForwardedHeaders = IdentityServerSettings.Instance.Global.IsDocker || !string.IsNullOrEmpty(Settings?.ReverseProxyUri);
            _reverseProxyIsHttp = Uri.TryCreate(Settings?.ReverseProxyUri, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttp;
        }

        /// <summary>
        /// Static with a private getter, so it must be set before construction. The constructor
        /// tolerates null, but ConfigureServices and Configure dereference it directly.
        /// </summary>
        internal static IdentityServerModuleSettings Settings { private get; set; }

        public void ConfigureServices(IServiceCollection services)
        {
            if (_useForwardedHeaders)
            {
                // Configure the ForwardedHeaders to allow the service to run behind a reverse proxy
                services.Configure<ForwardedHeadersOptions>(options =>
                {
                    // Accepts the client address, original host and original scheme from the
                    // proxy.
                    options.ForwardedHeaders = Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedFor | 
                                               Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedHost | 
                                               Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedProto;
                    // Host is read from a configurable header name rather than only the default
                    // X-Forwarded-Host.
                    options.ForwardedHostHeaderName = IdentityServerSettings.Instance.Global.ForwardedHostHeaderName;
                    // Only loopback proxies are allowed by default.
                    // Clear that restriction because forwarders are enabled by explicit configuration.
                    options.KnownNetworks.Clear();
                    options.KnownProxies.Clear();
                });
            }
            
            // Compression, telemetry, caching with data protection, and antiforgery cookie policy
            // are registered before IdentityServer, which relies on data protection for its
            // cookies and keys.
            services.AddServiceResponseCompression()
                .AddApplicationInsights()
                .AddCachingAndDataProtection(Settings)
                .AddAntiforgeryCookiePolicy();

            if (_reverseProxyIsHttp)
            {
                //Allow CSRF tokens when accessing Users and ApiScopes management pages through an insecure proxy
                services.Configure<AntiforgeryOptions>(options =>
                {
                    // The antiforgery cookie gets the Secure flag only when the request itself is
                    // HTTPS, so the token cookie survives requests forwarded as http.
                    options.Cookie.SecurePolicy = Microsoft.AspNetCore.Http.CookieSecurePolicy.SameAsRequest;
                });
            }
            
            services
                .AddIdentityServer(options =>
                {
                    // Sets the typ header of issued access tokens to "JWT" instead of the
                    // IdentityServer4 default.
                    options.AccessTokenJwtType = "JWT";
                    options.IssuerUri = InstanceUri;
                    // With the client store cache below, edits to client definitions can take up
                    // to five minutes to be seen.
                    options.Caching = new IdentityServer4.Configuration.CachingOptions
                    {
                        ClientStoreExpiration = TimeSpan.FromMinutes(5)
                    };
                    options.Endpoints.EnableCheckSessionEndpoint = false;
                })
                .AddCachingAndStore(Settings)
                .AddClientStoreCache<IdentityClientStore>()
                .AddInMemoryIdentityResources(IdentityServerResources.GetIdentityResources())
                .AddInMemoryApiResources(Scopes.Get())
                .AddTokenSigningCertificates(CertificateHelper.LoadTokenSigningCertificates(Settings.Security.IdentityServerCertificateThumbprint, Settings.Security.UseNewSigningKey))
                .AddProfileService<ProfileService>()
                .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>()
                .AddSecretValidator<IdentityHashedSecretValidator>()
                .AddCustomAuthorizeRequestValidator<IdentityAuthorizeRequestValidator>();

            if (_reverseProxyIsHttp)
            {
                //Allow sign-in and sign-out through an insecure proxy (IdentityServer4 3.0 keeps the SameSite mode on its cookie's options)
                services.PostConfigure<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions>(IdentityServer4.IdentityServerConstants.DefaultCookieAuthenticationScheme,
                    cookieOptions => cookieOptions.Cookie.SameSite = Microsoft.AspNetCore.Http.SameSiteMode.Lax);
            }

            services
                .AddAuthentication()
                .AddJwtBearer("ids.bearer", options =>
                {
                    options.Authority = InstanceUri;
                    // As with IdentityServer4.AccessTokenValidation without an API name, the audience is not checked.
                    options.TokenValidationParameters.ValidateAudience = false;
                    options.RequireHttpsMetadata = !InstanceUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
                    options.BackchannelHttpHandler = new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true
                    };
                })
                .AddCookie("ids.usermanagement")
                .AddAzureB2C(Settings);

            services.AddScoped<ITokenService, IdentityTokenService>();
            // Registers the instance Settings holds at this moment. A later reassignment of the
            // static property is not seen by consumers resolved from the container.
            services.AddSingleton<IIdentityServerModuleSettings>(Settings);
            services.AddSingleton<IIdentityContextService, IdentityContextService>();
            services.AddScoped<IUserProfileService, ProfileService>();
            services.AddScoped<ILegalDocumentService, LegalDocumentService>();
            services.AddScoped<ILicenseService, LicenseService>();
            services.AddScoped<IEnvironmentService, AdministrationEnvironmentService>();
            services.AddScoped<IIdentityAuthenticationService, IdentityAdministrationAuthenticationService>();
            services.AddScoped<IIdentityViewModelBuilder, IdentityAdministrationViewModelBuilder>();
            services.AddScoped<IIdentityDatabaseService, IdentityAdministrationDatabaseService>();
            services.AddDbContext<IdentityAdministrationDbContext>(options =>
            {
                // A recognised PostgreSQL string hands configuration to PostgreSql.Use, and the
                // return skips the SQL Server setup. Any other string is treated as SQL Server.
                if (PostgreSql.IsConnectionString(Settings.Connectivity.SqlConnectionString)) { PostgreSql.Use(options, Settings); return; }
                options.UseSqlServer(Settings.Connectivity.SqlConnectionString, sqlOptions =>
                {
                    sqlOptions.CommandTimeout(Settings.SqlCommandTimeoutSeconds);
                    sqlOptions.ExecutionStrategy(dependencies => new SelvovelSqlExecutionStrategy(dependencies));
                });
            }, ServiceLifetime.Scoped);
            // Receives the same context type and Settings, so schema creation targets the provider
            // chosen above.
            services.AddSchemaCreation<IdentityAdministrationDbContext>(Settings);
            
            // The license provider is registered only for on-premise connectivity without the
            // global skip flag. Otherwise nothing implements ICustomerLicenseProvider in this
            // container.
            if (Settings.Connectivity.IsOnPremise && !GlobalSettings.SkipLicenseCheck)
            {
                services.AddSingleton<ICustomerLicenseProvider, CustomerLicenseProvider>();
            }

            if (_webHostEnvironment.IsDevelopment())
            {
                // In development only, a CORS policy service that accepts every origin is
                // registered.
                services.AddSingleton<ICorsPolicyService>(container =>
                {
                    var logger = container.GetRequiredService<ILogger<DefaultCorsPolicyService>>();
                    return new DefaultCorsPolicyService(logger)
                    {
                        AllowAll = true
                    };
                });
            }

            if (Settings.Storage != null)
            {
                services.AddSingleton(serviceProvider =>
                {
                    // The factory runs on first resolution, not at startup. Enum.Parse is
                    // case-sensitive, so an unknown type name throws ArgumentException then. A
                    // parsed value other than FileSystem or Azure reaches the
                    // InvalidOperationException arm.
                    IStorageClient storageClient = Enum.Parse<StorageType>(Settings.Storage.Accounts.Storage.Type) switch
                    {
                        StorageType.FileSystem => new FileSystemStorageClient(Settings.Storage.Accounts.Storage.ConnectionString),
                        StorageType.Azure => new CloudBlobStorageClient(new BlobServiceClient(Settings.Storage.Accounts.Storage.ConnectionString)),
                        _ => throw new InvalidOperationException("Identity server cannot work without storage. Please add storage definition to the settings."),
                    };
                    return storageClient;
                });
            }

            // AdministrationApplicationApiService is bound as a typed client under two interfaces.
            // Each registration configures its own HttpClient pipeline with the same certificate
            // and proxy handling.
            services
                .AddHttpClient<IApplicationApiService, AdministrationApplicationApiService>()
                .IgnoreInvalidCertificates()
                .ConfigureProxy();
            services
                .AddHttpClient<IAdministrationApplicationApiService, AdministrationApplicationApiService>()
                .IgnoreInvalidCertificates()
                .ConfigureProxy();
            services.AddScoped<IApplicationApiTokenClient, ApplicationApiTokenClient>();
            // The UriChecker client uses the timeout the class itself exposes rather than the
            // HttpClient default.
            services
                .AddHttpClient<IUriChecker, UriChecker>(httpClient => httpClient.Timeout = UriChecker.HttpClientTimeout)
                .IgnoreInvalidCertificates()
                .ConfigureProxy();

            services.AddControllersWithViews();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILogger<AdministrationStartup> logger)
        {
            // Added first so every later middleware and route sees paths with the admin portal
            // prefix removed.
            app.UsePathBase(IdentityServerSettings.Instance.AdminPortal);

            // Normally, Kestrel sees all traffic as http traffic
            // When you're hosting behind a load balancer, HTTPS connection must be configured at the load balancer, http is used to all modules
            // To make Kestrel aware that outside traffic might use a different scheme, initialize this feature
            if (_useForwardedHeaders)
            {
                // Runs before anything that reads the scheme or host, so redirects and issuer URLs
                // reflect the client's view of the request.
                app.UseForwardedHeaders();
            }

            logger.LogInformation("Content root path: {ContentRootPath}", env.ContentRootPath);
            logger.LogInformation("Web root path: {WebRootPath}", env.WebRootPath);
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside development, errors go to the application's own handler instead of the
                // developer page.
                app.UseApplicationExceptionHandler();
            }

            // Authentication runs before routing and IdentityServer, and authorization sits
            // between routing and endpoints as endpoint routing requires. The cache storage
            // middleware is placed ahead of IdentityServer.
            app
                .UseResponseCompression()
                .UseStaticFiles()
                .UseAuthentication()
                .UseRouting()
                .UseCacheStorage(Settings)
                .UseIdentityServer()
                .UseAuthorization()
                .UseEndpoints(endpointRouteBuilder =>
                {
                    // Only conventional controller routes are mapped. IdentityServer's protocol
                    // endpoints are served by its middleware above.
                    endpointRouteBuilder.MapDefaultControllerRoute();
                });
        }
    }
}
