/*
 * Sets up the host for the identity server's daily-use variant. ConfigureServices registers
 * forwarded-header handling, IdentityServer4 with a cached client store and in-memory resources,
 * two named authentication schemes, the daily-use services, an EF Core context on PostgreSQL or
 * SQL Server, an optional storage client and typed HTTP clients. Configure then builds the
 * middleware pipeline. Both methods read the static Settings, which must be assigned before the
 * runtime calls them, while Docker handling and the path base come from the separate
 * IdentityServerSettings.Instance.
 */
using System;
using System.Net.Http;
using Azure.Storage.Blobs;
using IdentityServer4;
using IdentityServer4.Services;
using IdentityServer4.Configuration;
using IdentityServer4.Validation;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Http;
using Serilog;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data;
using Eldatix.TorvaNia.IdentityServer.Data.DailyUse;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using IdentityServer4.Contrib.RedisStore;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.IdentityServer.Services;
using Eldatix.TorvaNia.IdentityServer.Services.DailyUse;
using Eldatix.TorvaNia.IdentityServer.Services.Storage;
using ScopeStrings = Eldatix.TorvaNia.IdentityServer.Configuration.Scopes;

namespace Eldatix.TorvaNia.IdentityServer
{
    public sealed class DailyUseStartup
    {
        /// <summary>
        /// Static and set from outside this class; if it is still null when ConfigureServices runs,
        /// the first dereference throws NullReferenceException.
        /// </summary>
        internal static IdentityServerModuleSettings Settings { get; set; }

        private static string InstanceUri => Settings.IdentityBaseUri + "/" + Settings.IdentityUrlPath;

        /// <summary>
        /// This method gets called by the runtime. Use this method to add services to the container.
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            // A null Global counts as not Docker, because null == true is false.
            if (IdentityServerSettings.Instance.Global?.IsDocker == true)
            {
                services.Configure<ForwardedHeadersOptions>(options =>
                {
                    options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto;
                    options.ForwardedHostHeaderName = IdentityServerSettings.Instance.Global.ForwardedHostHeaderName;
                    // Clearing both lists lets the middleware honour forwarded headers from any
                    // sender; by default only loopback proxies are accepted.
                    options.KnownNetworks.Clear();
                    options.KnownProxies.Clear();
                });
            }

            // Each extension returns the collection, so the registrations chain in this order.
            services.AddServiceResponseCompression()
                            .AddApplicationInsights()
                            .AddCachingAndDataProtection(Settings)
                            .AddAntiforgeryCookiePolicy();

            services
                .AddIdentityServer(options =>
                {
                    // Writes "JWT" into the token's typ header in place of IdentityServer4's
                    // default.
                    options.AccessTokenJwtType = "JWT";
                    options.IssuerUri = InstanceUri;
                    // Access tokens get an audience of the issuer followed by "/resources" (IdentityTokenService
                    // adds it: IdentityServer4 3.0 has no option for it).
                    // Client changes can take up to five minutes to be seen, because the store is
                    // cached.
                    options.Caching = new CachingOptions
                    {
                        ClientStoreExpiration = TimeSpan.FromMinutes(5)
                    };
                    options.Endpoints.EnableCheckSessionEndpoint = false;
                })
                .AddCachingAndStore(Settings)
                .AddClientStoreCache<IdentityClientStore>()
                .AddInMemoryIdentityResources(IdentityServerResources.GetIdentityResources())
                .AddInMemoryApiResources(ScopeStrings.Get())
                .AddTokenSigningCertificates(CertificateHelper.LoadTokenSigningCertificates(Settings.Security.IdentityServerCertificateThumbprint, Settings.Security.UseNewSigningKey))
                .AddProfileService<ProfileService>()
                .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>()
                .AddCustomAuthorizeRequestValidator<IdentityAuthorizeRequestValidator>();

            // No default scheme is given, so "ids.bearer" and "ids.usermanagement" take effect
            // only where they are named.
            services.AddAuthentication()
                .AddJwtBearer("ids.bearer", options =>
                {
                    options.Authority = InstanceUri;
                    // As with IdentityServer4.AccessTokenValidation without an API name, the audience is not checked.
                    options.TokenValidationParameters.ValidateAudience = false;
                    options.RequireHttpsMetadata = !InstanceUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
                })
                .AddCookie("ids.usermanagement");

            // Registered after AddIdentityServer, so a single ITokenService resolution gets
            // IdentityTokenService, the last registration.
            services.AddScoped<ITokenService, IdentityTokenService>();

            services.AddSingleton<IIdentityServerModuleSettings>(Settings);
            services.AddSingleton<IIdentityContextService, IdentityContextService>();
            // A separate scoped registration, so resolving IUserProfileService gives its own
            // ProfileService instance.
            services.AddScoped<IUserProfileService, ProfileService>();
            services.AddScoped<ILegalDocumentService, LegalDocumentService>();
            services.AddScoped<ILicenseService, LicenseService>();
            services.AddScoped<IIdentityViewModelBuilder, IdentityDailyUseViewModelBuilder>();
            services.AddScoped<IEnvironmentService, DailyUseEnvironmentService>();
            services.AddScoped<IIdentityAuthenticationService, IdentityDailyUseAuthenticationService>();
            services.AddScoped<IIdentityDatabaseService, IdentityDailyUseDatabaseService>();
            // The provider is picked from the connection string's form. The discard exists because
            // the ternary needs a value, and both the context and its options are scoped.
            services.AddDbContext<IdentityDailyUseDbContext>
                (options => _ = PostgreSql.IsConnectionString(Settings.Connectivity.SqlConnectionString) ? PostgreSql.Use(options, Settings) : options.UseSqlServer(Settings.Connectivity.SqlConnectionString, sqlOptions =>
                {
                    sqlOptions.CommandTimeout(Settings.SqlCommandTimeoutSeconds);
                    // Swaps EF Core's SQL Server execution strategy for
                    // SelvovelSqlExecutionStrategy; the PostgreSQL branch does not get it.
                    sqlOptions.ExecutionStrategy(dependencies => new SelvovelSqlExecutionStrategy(dependencies));
                }), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            services.AddSchemaCreation<IdentityDailyUseDbContext>(Settings);

            // Without a Storage section no IStorageClient is registered, so anything that needs
            // one fails when it is resolved.
            if (Settings.Storage != null)
            {
                // The factory runs on first resolution, not at startup, so a bad storage type only
                // shows up then.
                services.AddSingleton(
                    serviceProvider =>
                    {
                        IStorageClient storageClient;
                        // Enum.Parse is case-sensitive and throws for a name StorageType does not
                        // define, so the default branch only sees defined members other than
                        // FileSystem and Azure, or numeric strings.
                        switch (Enum.Parse<StorageType>(Settings.Storage.Accounts.Storage.Type))
                        {
                            case StorageType.FileSystem:
                                storageClient = new FileSystemStorageClient(Settings.Storage.Accounts.Storage.ConnectionString);
                                break;
                            case StorageType.Azure:
                                {
                                    BlobServiceClient azureStorageClient = new BlobServiceClient(Settings.Storage.Accounts.Storage.ConnectionString);
                                    storageClient = new CloudBlobStorageClient(azureStorageClient);
                                    break;
                                }
                            default:
                                throw new InvalidOperationException($"Identity server cannot work without storage. Please add storage definition to the settings.");
                        }

                        return storageClient;
                    });
            }

            // DailyUseApplicationApiService is bound twice as a typed client, and each interface
            // gets its own client configuration with ConfigureProxy applied.
            services.AddHttpClient<IApplicationApiService, DailyUseApplicationApiService>()
                .ConfigureProxy();

            services.AddHttpClient<IDailyUseApplicationApiService, DailyUseApplicationApiService>()
                .ConfigureProxy();

            services.AddScoped<IApplicationApiTokenClient, ApplicationApiTokenClient>();

            services.AddHttpClient<IUriChecker, UriChecker>(
                httpClient =>
                {
                    // The timeout is set once per created HttpClient from UriChecker's own
                    // constant.
                    httpClient.Timeout = UriChecker.HttpClientTimeout;
                })
                .ConfigureProxy();

            services.AddControllersWithViews();
        }

        /// <summary>
        /// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        /// </summary>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILogger<DailyUseStartup> logger)
        {
            // Goes first so that later middleware, routing included, sees the path with the
            // ShopFloorInterface prefix removed.
            app.UsePathBase(IdentityServerSettings.Instance.ShopFloorInterface);

            if (IdentityServerSettings.Instance.Global?.IsDocker == true)
            {
                // Must run before anything reads the request scheme or host, so redirects and
                // issuer values use the proxy's values.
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
                app.UseApplicationExceptionHandler();
            }

            // Order matters: routing must come before UseIdentityServer, which adds
            // authentication, and before UseAuthorization, and all of them must precede
            // UseEndpoints so the chosen endpoint is known when authorization runs.
            app.UseResponseCompression()
                .UseStaticFiles()
                .UseRouting()
                .UseCacheStorage(Settings)
                .UseIdentityServer()
                .UseAuthorization()
                .UseEndpoints(endpointRouteBuilder => endpointRouteBuilder.MapDefaultControllerRoute());
        }
    }
}
