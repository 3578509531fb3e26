using System.Collections.Generic;
using System.Linq;
using IdentityServer4.Models;
using Eldatix.TorvaNia.IdentityServer.Data.Administration;

namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    /// <summary>
    /// The APIs that the identity servers issue access tokens for; each API has one scope of its own name.
    /// </summary>
    internal static class Scopes
    {
        public const string AdminPortalApi = "admin_portal_api";
        public const string ShopFloorInterfaceApi = "shop_floor_interface_api";
        public const string ManagementPortalApi = "management_portal_api";
        public const string NotificationApi = "notification_api";
        public const string AccessoriesApi = "accessories_api";
        public const string SynchronizationApi = "synchronization_api";
        public const string IntegrationApi = "integration_api";
        public const string Api = "api";

        /// <summary>
        /// The claims that access tokens of every API carry.
        /// </summary>
        private static readonly string[] UserClaims =
        {
            TorvaNiaClaims.CustomerId, TorvaNiaClaims.CustomerShortName, TorvaNiaClaims.BrandId, TorvaNiaClaims.UserId,
            TorvaNiaClaims.UserName, TorvaNiaClaims.Locale, TorvaNiaClaims.FullName, TorvaNiaClaims.UserType, "role"
        };

        public static IEnumerable<ApiResource> Get()
        {
            return new[] { AdminPortalApi, ShopFloorInterfaceApi, ManagementPortalApi, NotificationApi, AccessoriesApi, SynchronizationApi, IntegrationApi, Api }
                .Concat(FeatureFlags.ApiScopes.All)
                .Select(x => new ApiResource(x, x, UserClaims))
                .ToArray();
        }
    }

    /// <summary>
    /// The identity resources (user claims in identity tokens and from the user info endpoint).
    /// </summary>
    internal static class IdentityServerResources
    {
        public static IEnumerable<IdentityResource> GetIdentityResources()
        {
            return new IdentityResource[]
            {
                new IdentityResources.OpenId(),
                new IdentityResources.Profile(),
                new IdentityResources.Email(),
                new IdentityResource("roles", new[] { "role" })
            };
        }
    }
}
