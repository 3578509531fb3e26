/*
 * Resolves an IdentityServer client by id from the configured client list, then adds the secrets
 * and post-logout redirect URIs that depend on settings and database content. Secrets are added
 * according to the client's Allow flags. They come from the settings master key and customer
 * secret, from each customer's stored secret and from each unexpired API key. Redirect URIs are
 * expanded from every configured identity base URI, every customer short name and every theme and
 * environment name. Customers are read from the database once and used by both steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Extensions;

namespace Eldatix.TorvaNia.IdentityServer.Services;

/// <summary>
/// Identity Server client store.
/// </summary>
internal sealed class IdentityClientStore: IClientStore
{
    private readonly IIdentityDatabaseService _databaseService;
    private readonly IIdentityServerModuleSettings _settings;
    private readonly ILogger<IdentityClientStore> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="IdentityClientStore"/> class.
    /// </summary>
    public IdentityClientStore(IIdentityDatabaseService databaseService, IIdentityServerModuleSettings settings,
        ILogger<IdentityClientStore> logger)
    {
        _databaseService = databaseService;
        _settings = settings;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<Client> FindClientByIdAsync(string clientId)
    {
        _logger.LogDebug("Looking for client id = '{ClientId}'", clientId);

        // SingleOrDefault throws if two configured clients share the id and returns null when none
        // matches, which leads to the warning branch and a null result.
        ClientExtended? client = Clients.Get(_settings).SingleOrDefault(x => x.ClientId == clientId);

        if (client != null)
        {
            _logger.LogInformation("Client '{ClientName}' found matching client id = '{ClientId}'",
                client.ClientName, clientId);

            // Customers are loaded whenever a client is found, even when neither the secrets nor
            // the redirect URIs below need them.
            IIdentityCustomer[] customers = await _databaseService.GetCustomers().ToArraySafeAsync();
            client.ClientSecrets ??= new List<Secret>();

            if (client.AllowMasterKey && !string.IsNullOrEmpty(_settings.Security.MasterKey))
            {
                // The master key and customer secret from settings go through Sha512 before being
                // added, while customer secrets from the database are added as stored.
                client.ClientSecrets.Add(new Secret(_settings.Security.MasterKey.Sha512(), "master key"));
            }

            if (client.AllowCustomerSecret)
            {
                if (!string.IsNullOrEmpty(_settings.Security.CustomerSecret))
                {
                    client.ClientSecrets.Add(new Secret(_settings.Security.CustomerSecret.Sha512(),
                        "customer secret"));
                }
                // Customers whose secret is null are skipped.
                foreach (string secret in customers.Select(x => x.Secret).Where(x => x != null))
                {
                    client.ClientSecrets.Add(new Secret(secret!, "customer secret"));
                }
            }

            if (client.AllowApiKey)
            {
                // The filter keeps keys with no expiration date or one later than the current UTC
                // time, and each key goes through Sha512 as it is added.
                IIdentityApiKey[] apiKeys = await _databaseService.GetApiKeys()
                    .Where(x => x.ExpirationDate == null || x.ExpirationDate > DateTimeOffset.UtcNow)
                    .ToArraySafeAsync();

                foreach (IIdentityApiKey apiKey in apiKeys)
                {
                    client.ClientSecrets.Add(new Secret(apiKey.Key.Sha512(), "customer api key"));
                }
            }

            if (!string.IsNullOrEmpty(client.PostLogoutRedirectUriBase))
            {
                _logger.LogDebug("Updating post logout redirect uri '{PostLogoutRedirectUri}' for client '{ClientName}'",
                    client.PostLogoutRedirectUriBase, client.ClientName);
                string[] customerShortNames = customers.Select(x => x.ShortName).ToArray();
                client.PostLogoutRedirectUris ??= new List<string>();

                // For each base URI this adds one entry per customer plus one per customer and
                // distinct theme or environment name. With 2 base URIs, 3 customers and 5 distinct
                // names that is 2 × 3 × (1 + 5) = 36 URIs. Distinct drops a name that appears in
                // both enums.
                foreach (string baseInternalUri in _settings.AllIdentityBaseUris.Select(x => $"{x}/{_settings.ApplicationUrlPath}"))
                {
                    IEnumerable<string> themeAndEnvNames = Enum.GetNames(typeof(TorvaNiaTheme))
                        .Concat(Enum.GetNames(typeof(TorvaNiaEnvironment)))
                        .Distinct();
                    foreach (string customerShortName in customerShortNames)
                    {
                        string replyBaseUri = $"{baseInternalUri}/{customerShortName}";
                        client.PostLogoutRedirectUris.Add(replyBaseUri);
                        foreach (string themeAndEnvName in themeAndEnvNames)
                        {
                            client.PostLogoutRedirectUris.Add($"{replyBaseUri}/{themeAndEnvName}");
                        }
                    }
                }
            }
        }
        else
        {
            _logger.LogWarning("Not client found matching client id = '{ClientId}'", clientId);
        }

        return client;
    }
}
