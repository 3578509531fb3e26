/*
 * Registers shared-state services for scaled-out deployments, plus response compression and
 * antiforgery cookie options. AddCachingAndDataProtection does nothing unless scaling is enabled
 * and a Redis or blob storage connection string is set. When both strings are present Redis wins;
 * otherwise data-protection keys go to a blob and the distributed cache to table storage. Either
 * branch then registers the OIDC state data formatter cache.
 */
using StackExchange.Redis;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Microsoft.AspNetCore.DataProtection.StackExchangeRedis;
using Microsoft.AspNetCore.DataProtection.XmlEncryption;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using System;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    internal static class IServiceCollectionExtensions
    {
        public static IServiceCollection AddCachingAndDataProtection(this IServiceCollection services, IIdentityServerModuleSettings settings)
        {
            // Example: SupportScalling true with only BlobStorageConnectionString set gives true.
            // SupportScalling null or false gives false whatever connection strings are
            // configured.
            var useRedisCache = settings.Scalability?.SupportScalling == true && (string.IsNullOrEmpty(settings.Scalability?.RedisCacheConnectionString) == false || string.IsNullOrEmpty(settings.Scalability?.BlobStorageConnectionString) == false);

            if (useRedisCache == false)
            {
                return services;
            }

            var dataProtectionBuilder = services.AddDataProtection()
                .SetApplicationName(settings.IdentityUrlPath);

            if (!string.IsNullOrEmpty(settings.Scalability?.RedisCacheConnectionString))
            {
                // Connect runs synchronously during service registration, so Redis connection
                // problems surface at startup rather than on first use.
                dataProtectionBuilder.PersistKeysToStackExchangeRedis(ConnectionMultiplexer.Connect(settings.Scalability.RedisCacheConnectionString));

                services.AddStackExchangeRedisCache(options =>
                {
                    options.Configuration = settings.Scalability.RedisCacheConnectionString;
                });
            }
            else if (!string.IsNullOrEmpty(settings.Scalability?.BlobStorageConnectionString))
            {
                var blobClient = new BlobServiceClient(settings.Scalability.BlobStorageConnectionString);
                var containerClient = blobClient.GetBlobContainerClient("dataprotection");
                // Creates the container on the first start; later starts find it already present
                // and continue.
                containerClient.CreateIfNotExists();

                // Every instance reads and writes this one blob for the key ring.
                var blob = containerClient.GetBlobClient("dataprotection.xml");

                dataProtectionBuilder.PersistKeysToAzureBlobStorage(blob);

                // Uses the same connection string as the blob container. The table name is the
                // lowercased IdentityUrlPath followed by "cache", so the path "Identity" gives
                // "identitycache".
                services.AddAzureTableStorageCache(options =>
                {
                    options.CreateTableIfNotExists = true;
                    // Expired cache entries are purged every five minutes.
                    options.ExpiredItemsDeletionInterval = TimeSpan.FromMinutes(5);
                    options.PartitionKey = "nonce";
                    options.TableName = (settings.IdentityUrlPath + "cache").ToLowerInvariant();
                    options.ConnectionString = settings.Scalability.BlobStorageConnectionString;
                });
            }

            // Reached only in the scaled-out case, because the early return above skips it
            // otherwise.
            services.AddOidcStateDataFormatterCache();

            return services;
        }

        public static IServiceCollection AddServiceResponseCompression(this IServiceCollection services)
        {
            return services.AddResponseCompression(options =>
            {
                // Compression over HTTPS is off by default in ASP.NET Core and is turned on here,
                // with gzip as the only registered provider.
                options.EnableForHttps = true;
                options.Providers.Add<GzipCompressionProvider>();
            });
        }

        public static IServiceCollection AddAntiforgeryCookiePolicy(this IServiceCollection services)
        {
            return services.AddAntiforgery(options =>
            {
                // The antiforgery cookie is unreadable from scripts, is sent only over HTTPS, and
                // is withheld from cross-site requests.
                options.Cookie.HttpOnly = true;
                options.Cookie.SecurePolicy = Microsoft.AspNetCore.Http.CookieSecurePolicy.Always;
                options.Cookie.SameSite = Microsoft.AspNetCore.Http.SameSiteMode.Strict;
            });
        }
    }
}
