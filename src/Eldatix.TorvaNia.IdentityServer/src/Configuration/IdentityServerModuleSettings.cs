using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    /// <summary>
    /// The settings of one portal's identity server (sections "ManagementPortal", "AdminPortal",
    /// "ShopFloorInterface").
    /// </summary>
    public sealed class IdentityServerModuleSettings : IIdentityServerModuleSettings
    {
        public string ApplicationUrlPath { get; set; }

        public string IdentityUrlPath { get; set; }

        public string IdentityBaseUri { get; set; }

        public string[] IdentityAlternativeBaseUris { get; set; }

        public IEnumerable<string> AllIdentityBaseUris => new[] { IdentityBaseUri }.Union(IdentityAlternativeBaseUris ?? Array.Empty<string>());

        public string ReverseProxyUri { get; set; }

        public ConnectivitySettings Connectivity { get; set; }

        public SecuritySettings Security { get; set; }

        public ScalabilitySettings Scalability { get; set; }

        public StylesSettings Styles { get; set; }

        public AzureB2CSettings AzureB2C { get; set; }

        public CDStorageSettings Storage { get; set; }

        public int SqlCommandTimeoutSeconds { get; set; } = 30;

        public int TokenClientHttpTimeoutSeconds { get; set; } = 100;
    }
}
