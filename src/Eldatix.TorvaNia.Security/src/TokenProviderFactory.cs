/*
 * Exposes one shared token provider for each of three identity endpoints: admin portal, shop floor
 * interface and management portal. Each URL is the configured base URI plus its token path. The
 * provider kind is chosen once, from settings read at type initialization: on-premise first, then
 * cloud when the configured Brands has entries, otherwise master.
 */
using System;
using System.Linq;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security.Contracts;

namespace Eldatix.TorvaNia.Security
{
    public sealed class TokenProviderFactory : ITokenProviderFactory
    {
        /// <summary>
        /// Every factory instance returns the same static providers.
        /// </summary>
        public ITokenProvider AdminPortal => AdminPortalInstance;
        public ITokenProvider ShopFloorInterface => ShopFloorInterfaceInstance;
        public ITokenProvider ManagementPortal => ManagementInstance;

        #region private members

        private static ITokenProvider GetTokenProvider(string authUrl)
            => ConnectivitySettings.Instance.IsOnPremise
                ? new OnPremiseTokenProvider(authUrl)
                : SecuritySettings.Instance.Brands?.Any() == true
                    ? new CloudTokenProvider(authUrl)
                    : (ITokenProvider)new MasterTokenProvider(authUrl);

        #endregion
                     
        #region public members               
        
        private static readonly Lazy<ITokenProvider> AdminPortalLazy = new Lazy<ITokenProvider>(
            () => GetTokenProvider(ConnectivitySettings.Instance.AdministrationBaseUri + "/adminportalidentity/connect/token"), true);

        private static readonly Lazy<ITokenProvider> ShopFloorInterfaceLazy = new Lazy<ITokenProvider>(
            () => GetTokenProvider(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity/connect/token"), true);

        private static readonly Lazy<ITokenProvider> ManagementPortalLazy = new Lazy<ITokenProvider>(
            () => GetTokenProvider(ConnectivitySettings.Instance.ManagementBaseUri + "/managementportalidentity/connect/token"), true);

        /// <summary>
        /// Reading .Value here creates each provider during static initialization. The Lazy fields
        /// must therefore stay declared above these fields; if moved below, they would still be
        /// null and type initialization would fail.
        /// </summary>
        public static ITokenProvider AdminPortalInstance = AdminPortalLazy.Value;

        public static ITokenProvider ShopFloorInterfaceInstance = ShopFloorInterfaceLazy.Value;

        public static ITokenProvider ManagementInstance = ManagementPortalLazy.Value;
        #endregion
    }
}
