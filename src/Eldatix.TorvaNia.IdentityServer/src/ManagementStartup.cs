/*
 * Sets up the management portal instance of the identity server. ConfigureServices registers
 * IdentityServer4 with in-memory identity and API resources, a cached client store, signing
 * certificates and custom validators. It also adds JWT bearer and cookie authentication, the
 * management-specific services, the database context and an optional storage client. Configure
 * then builds the request pipeline under the management portal path base. Both methods read the
 * static Settings property, which Program assigns just before building this host, so it must be
 * set before either runs.
 */
using System;
using Azure.Storage.Blobs;
using IdentityServer4.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data;
using Eldatix.TorvaNia.IdentityServer.Data.Management;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using Eldatix.TorvaNia.IdentityServer.Services;
using Eldatix.TorvaNia.IdentityServer.Services.Management;
using Eldatix.TorvaNia.IdentityServer.Services.Storage;

namespace Eldatix.TorvaNia.IdentityServer;

public sealed class ManagementStartup
{
    /// <summary>
    /// One static slot, readable only inside this class. Program sets it in
    /// CreateManagementHostBuilder right before Build, and both the issuer and the bearer authority
    /// are derived from it.
    /// </summary>
    internal static IdentityServerModuleSettings Settings { private get; set; }

    private static string InstanceUri => $"{Settings.IdentityBaseUri}/{Settings.IdentityUrlPath}";

    public void ConfigureServices(IServiceCollection services)
    {
        // Add local proxy support
        if (IdentityServerSettings.Instance.Global?.IsDocker ?? false)
        {
            // Only registered under Docker, and the matching UseForwardedHeaders call in Configure
            // is gated the same way, so the two must stay in step.
            services.Configure<ForwardedHeadersOptions>(options =>
            {
                options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto;
                options.ForwardedHostHeaderName = IdentityServerSettings.Instance.Global.ForwardedHostHeaderName;
                // Clearing both lists makes the middleware apply forwarded headers from any
                // upstream address, not only the loopback defaults.
                options.KnownNetworks.Clear();
                options.KnownProxies.Clear();
            });
        }

        services
            // Add service for response compression
            .AddServiceResponseCompression()

            // Register Application Insights for dependency control
            .AddApplicationInsights()
            .AddCachingAndDataProtection(Settings)
            .AddAntiforgeryCookiePolicy();

        services
            // add the necessary settings for identity server configuration
            .AddIdentityServer(options =>
            {
                // Sets the "typ" header of issued access tokens.
                options.AccessTokenJwtType = "JWT";
                // The issuer is fixed to InstanceUri instead of being inferred from each request.
                // This keeps it equal to the authority used by the "ids.bearer" scheme below.
                options.IssuerUri = InstanceUri;
                // Clients cached through AddClientStoreCache are kept for five minutes, so edits
                // to a client record may take that long to be seen.
                options.Caching = new CachingOptions
                {
                    ClientStoreExpiration = TimeSpan.FromMinutes(5.0)
                };
                options.Endpoints.EnableCheckSessionEndpoint = false;
            })

            // Set range of rules for token storage
            .AddCachingAndStore(Settings)

            // Enables clients stored in a data store to be cached by IdentityServer, avoiding loading from store each time
            .AddClientStoreCache<IdentityClientStore>()

            // Add standard idenitty resources
            .AddInMemoryIdentityResources(IdentityServerResources.GetIdentityResources())

            // Add standard api scopes
            .AddInMemoryApiResources(Scopes.Get())
            
            // Get certificate from the store by thumbprint
            .AddTokenSigningCertificates(CertificateHelper.LoadTokenSigningCertificates(
                Settings.Security.IdentityServerCertificateThumbprint,
                Settings.Security.UseNewSigningKey))

            // Add profile service
            .AddProfileService<Services.ProfileService>()

            // Add custom user name/password validator (Resource Owner Password Credentials)
            .AddResourceOwnerValidator<Services.ResourceOwnerPasswordValidator>()

            // Add hashed password/secret validator
            .AddSecretValidator<Services.IdentityHashedSecretValidator>()

            // Add custom authorize request validator
            .AddCustomAuthorizeRequestValidator<Services.IdentityAuthorizeRequestValidator>();

        services
            // Handle middleware
            .AddAuthentication()
            .AddJwtBearer("ids.bearer", options =>
            {
                // Bearer tokens are validated against this same instance's discovery metadata, so
                // the scheme depends on the host being reachable at InstanceUri.
                options.Authority = InstanceUri;
                // As with IdentityServer4.AccessTokenValidation without an API name, the audience is not checked.
                options.TokenValidationParameters.ValidateAudience = false;
                options.RequireHttpsMetadata = !InstanceUri.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase);
                // The discovery backchannel accepts a server certificate only when the TLS check
                // reports no policy errors.
                options.BackchannelHttpHandler = new System.Net.Http.HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None
                };
            })
            .AddCookie("ids.usermanagement");
        
        // ProfileService is registered both as the IdentityServer profile service and, scoped, as
        // IUserProfileService. The settings instance is exposed as a singleton through
        // IIdentityServerModuleSettings.
        services
            .AddScoped<IdentityServer4.Services.ITokenService, Services.IdentityTokenService>()
            .AddSingleton<IIdentityServerModuleSettings>(Settings)
            .AddSingleton<IIdentityContextService, IdentityContextService>()
            .AddScoped<IUserProfileService, Services.ProfileService>()
            .AddScoped<ILegalDocumentService, LegalDocumentService>()
            .AddScoped<ILicenseService, LicenseService>()
            .AddScoped<IApplicationApiService, ManagementApplicationApiService>()
            .AddScoped<IEnvironmentService, ManagementEnvironmentService>()
            .AddScoped<IIdentityAuthenticationService, IdentityManagementAuthenticationService>()
            .AddScoped<IIdentityViewModelBuilder, IdentityManagementViewModelBuilder>()
            .AddScoped<IIdentityDatabaseService, IdentityManagementDatabaseService>()
            .AddSchemaCreation<IdentityManagementDbContext>(Settings)
            .AddDbContext<IdentityManagementDbContext>(options => _ = PostgreSql.IsConnectionString(Settings.Connectivity.SqlConnectionString) ? PostgreSql.Use(options, Settings) : options.UseSqlServer(
                Settings.Connectivity.SqlConnectionString,
                sqlOptions =>
                {
                    // These options apply only on the SQL Server branch. When the connection
                    // string is recognised as PostgreSQL, PostgreSql.Use configures the context
                    // from Settings instead.
                    sqlOptions.CommandTimeout(Settings.SqlCommandTimeoutSeconds);
                    sqlOptions.ExecutionStrategy(dependencies => new SelvovelSqlExecutionStrategy(dependencies));
                }));

        // Without a Storage section no IStorageClient is registered at all. With one, the factory
        // runs on first resolve, so a bad Type value fails at that moment rather than at startup.
        if (Settings.Storage != null)
        {
            services.AddSingleton<IStorageClient>(serviceProvider =>
            {
                // Enum.Parse throws ArgumentException for a name that matches no StorageType
                // member.
                switch (Enum.Parse<StorageType>(Settings.Storage.Accounts.Storage.Type))
                {
                    case StorageType.FileSystem:
                        return new FileSystemStorageClient(
                            Settings.Storage.Accounts.Storage.ConnectionString);
                    case StorageType.Azure:
                        return new CloudBlobStorageClient(
                            new BlobServiceClient(Settings.Storage.Accounts.Storage.ConnectionString));
                    // Reached for any parsed StorageType other than FileSystem or Azure.
                    default:
                        throw new InvalidOperationException("Identity server cannot work without storage. Please add storage definition to the settings.");
                }
            });
        }

        services.AddScoped<IApplicationApiTokenClient, ApplicationApiTokenClient>();

        // Typed client for IUriChecker whose timeout comes from UriChecker.HttpClientTimeout, with
        // proxy settings added by ConfigureProxy.
        services.AddHttpClient<IUriChecker, UriChecker>(httpClient =>
            {
                httpClient.Timeout = UriChecker.HttpClientTimeout;
            })
            .ConfigureProxy();

        services.AddControllersWithViews();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILogger<ManagementStartup> logger)
    {
        // Runs first so every later middleware and route sees paths with the portal prefix already
        // stripped.
        app.UsePathBase(IdentityServerSettings.Instance.ManagementPortal);

        if (IdentityServerSettings.Instance.Global?.IsDocker ?? false)
        {
            // Placed before the exception handlers and authentication so scheme and host are
            // corrected for everything after it.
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

        // The order matters. Routing must precede UseIdentityServer and UseAuthorization, and
        // UseAuthorization must sit between UseRouting and UseEndpoints for endpoint routing to
        // apply policies.
        app.UseResponseCompression()
            .UseStaticFiles()
            .UseAuthentication()
            .UseRouting()
            .UseCacheStorage(Settings)
            .UseIdentityServer()
            .UseAuthorization()
            .UseEndpoints(endpointRouteBuilder =>
            {
                endpointRouteBuilder.MapDefaultControllerRoute();
            });
    }
}
