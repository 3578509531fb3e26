/*
 * Module configuration for the identity server. It covers URL paths, the primary and alternative
 * identity base URIs, grouped settings for connectivity, security, scalability, styles and Azure
 * B2C, and timeouts for SQL commands and token-client HTTP calls.
 */
using Eldatix.TorvaNia.Configuration;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentityServerModuleSettings
    {
        string ApplicationUrlPath { get; }
        string IdentityUrlPath { get; }
        string IdentityBaseUri { get; }
        string[] IdentityAlternativeBaseUris { get; }
        IEnumerable<string> AllIdentityBaseUris { get; }
        ConnectivitySettings Connectivity { get; }
        SecuritySettings Security { get; }
        ScalabilitySettings Scalability { get; }
        StylesSettings Styles { get; }
        AzureB2CSettings AzureB2C { get; }
        /// <summary>
        /// Both timeouts are plain integer seconds. For example, 30 must become
        /// TimeSpan.FromSeconds(30) before use.
        /// </summary>
        int SqlCommandTimeoutSeconds { get; }
        int TokenClientHttpTimeoutSeconds { get; }
    }
}
