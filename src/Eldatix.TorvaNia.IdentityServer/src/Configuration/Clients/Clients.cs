using System;
using System.Collections.Generic;
using System.Linq;
using IdentityServer4.Models;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Data.Administration;
using AllClients = Eldatix.TorvaNia.IdentityServer.Clients;

namespace Eldatix.TorvaNia.IdentityServer
{
    /// <summary>
    /// The clients that every identity server host knows. A new list is built on each call, as
    /// the client store adds secrets and sign-out addresses to the returned clients.
    /// </summary>
    internal static class Clients
    {
        public static IEnumerable<ClientExtended> Get(IIdentityServerModuleSettings settings)
        {
            return new[]
            {
                IdsClient.Get(), TasksClient.Get(), SynchronizationClient.Get(), NotificationClient.Get(),
                IntegrationClient.Get(), GatewayClient.Get(), ErpClient.Get(), TestClient.Get(),
                VendingMachinesClient.Get(), ShopFloorInterfaceServiceClient.Get(),
                AdminPortalClient.Get(settings), ShopFloorInterfaceClient.Get(settings), ManagementPortalClient.Get(settings)
            };
        }

        /// <summary>
        /// A service client: client credentials, signed with the master key or a customer secret.
        /// </summary>
        internal static ClientExtended Service(string clientId, params string[] scopes)
        {
            return new ClientExtended
            {
                ClientId = clientId,
                ClientName = clientId,
                AllowedGrantTypes = GrantTypes.ClientCredentials,
                AllowMasterKey = true,
                AllowCustomerSecret = true,
                AllowedScopes = scopes,
                AccessTokenLifetime = 3600
            };
        }

        /// <summary>
        /// A portal's browser client: implicit flow (id_token token) back to the portal's
        /// application on each of the identity server's base addresses.
        /// </summary>
        internal static ClientExtended Portal(IIdentityServerModuleSettings settings, string clientId, params string[] scopes)
        {
            var applicationUris = settings.AllIdentityBaseUris.Where(x => !string.IsNullOrEmpty(x))
                .Select(x => x.TrimEnd('/') + "/" + settings.ApplicationUrlPath).ToArray();

            return new ClientExtended
            {
                ClientId = clientId,
                ClientName = clientId,
                AllowedGrantTypes = GrantTypes.Implicit,
                AllowAccessTokensViaBrowser = true,
                RequireConsent = false,
                AllowedScopes = new[] { "openid", "profile", "roles" }.Concat(scopes).ToArray(),
                RedirectUris = applicationUris.SelectMany(x => new[] { x, x + "/signin-oidc", $"{x}/{new Uri(x).Host}-signin-oidc" }).ToArray(),
                PostLogoutRedirectUriBase = settings.ApplicationUrlPath,
                RequiresLocaleClaim = true,
                AccessTokenLifetime = 3600
            };
        }
    }
}

namespace Eldatix.TorvaNia.IdentityServer.Configuration.Clients
{
    /// <summary>The identity server's own client, for its calls to the application APIs.</summary>
    internal static class IdsClient
    {
        public const string ClientId = "ids_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.AdminPortalApi, Scopes.ShopFloorInterfaceApi, Scopes.NotificationApi, Scopes.AccessoriesApi, Scopes.SynchronizationApi);
    }

    /// <summary>Background tasks and clients of the administration API.</summary>
    internal static class TasksClient
    {
        public const string ClientId = "tasks_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.AdminPortalApi, Scopes.ShopFloorInterfaceApi);
    }

    /// <summary>Synchronization between on-premise devices and the administration.</summary>
    internal static class SynchronizationClient
    {
        public const string ClientId = "synchronization_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.SynchronizationApi, Scopes.AdminPortalApi);
    }

    /// <summary>Notification hubs and their listeners.</summary>
    internal static class NotificationClient
    {
        public const string ClientId = "notification_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.NotificationApi);
    }

    /// <summary>Integrations (Apex).</summary>
    internal static class IntegrationClient
    {
        public const string ClientId = "integration_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.IntegrationApi);
    }

    /// <summary>Management gateway.</summary>
    internal static class GatewayClient
    {
        public const string ClientId = "gateway_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.ManagementPortalApi);
    }

    /// <summary>Shop-floor services (vending machines, stock and access-control daily use) and their clients.</summary>
    internal static class VendingMachinesClient
    {
        public const string ClientId = "vending_machines_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.ShopFloorInterfaceApi);
    }

    /// <summary>Shop-floor services' calls to the administration API (e-mail, documents, item availability).</summary>
    internal static class ShopFloorInterfaceServiceClient
    {
        public const string ClientId = "shop_floor_interface_client";

        public static ClientExtended Get() => AllClients.Service(ClientId, Scopes.AdminPortalApi);
    }

    /// <summary>External ERP systems: user name and password, or a customer API key.</summary>
    internal static class ErpClient
    {
        public const string ClientId = "erp_client";

        public static ClientExtended Get()
        {
            var client = AllClients.Service(ClientId, new[] { "openid", Scopes.AdminPortalApi, Scopes.Api }.Concat(FeatureFlags.ApiScopes.All).ToArray());
            client.AllowedGrantTypes = GrantTypes.ResourceOwnerPasswordAndClientCredentials;
            client.AllowApiKey = true;
            return client;
        }
    }

    /// <summary>Automated tests of the administration: user name and password.</summary>
    internal static class TestClient
    {
        public const string ClientId = "test_client";

        public static ClientExtended Get()
        {
            var client = AllClients.Service(ClientId, "openid", "profile", Scopes.AdminPortalApi);
            client.AllowedGrantTypes = GrantTypes.ResourceOwnerPassword;
            return client;
        }
    }

    /// <summary>The admin portal's browser client.</summary>
    internal static class AdminPortalClient
    {
        public const string ClientId = "admin_portal";

        public static ClientExtended Get(IIdentityServerModuleSettings settings) => AllClients.Portal(settings, ClientId, Scopes.AdminPortalApi, Scopes.NotificationApi);
    }

    /// <summary>The shop floor interface's browser client.</summary>
    internal static class ShopFloorInterfaceClient
    {
        public const string ClientId = "shop_floor_interface";

        public static ClientExtended Get(IIdentityServerModuleSettings settings) => AllClients.Portal(settings, ClientId, Scopes.ShopFloorInterfaceApi, Scopes.NotificationApi, Scopes.AccessoriesApi);
    }

    /// <summary>The management portal's browser client.</summary>
    internal static class ManagementPortalClient
    {
        public const string ClientId = "management_portal";

        public static ClientExtended Get(IIdentityServerModuleSettings settings) => AllClients.Portal(settings, ClientId, Scopes.ManagementPortalApi);
    }
}
