using Microsoft.AspNetCore.Authentication;
using Eldatix.TorvaNia.Azure.Storage.Extensions;
using Eldatix.TorvaNia.Azure.Storage.Validators;
using Eldatix.TorvaNia.Caching.Azure.Storage;
using Eldatix.TorvaNia.Caching.Azure.Storage.Contexts;
using Eldatix.TorvaNia.Caching.Azure.Storage.Options;

namespace Eldatix.TorvaNia.Core.Classes;

/// <summary>Defines an implementation of <see cref="ITicketStore" /> that uses an <see cref="AzureTableStorageCache" />.</summary>
/// <seealso cref="DistributedCacheTicketStore" />
public class AzureTableStorageCacheTicketStore : DistributedCacheTicketStore
{
    private readonly CoreEventSource _logger;
    private readonly AzureTableStorageCacheOptions _options;

    /// <summary>Initializes a new instance of the <see cref="AzureTableStorageCacheTicketStore" /> class.</summary>
    /// <param name="options">The options to use.</param>
    /// <param name="logger">The logger.</param>
    public AzureTableStorageCacheTicketStore(AzureTableStorageCacheOptions options, CoreEventSource logger) : base(new AzureTableStorageCache(new TableStorageContext(options)))
    {
        _options = options;
        _logger = logger;

        // The connection string is redacted before logging so account keys and passwords never
        // reach the logs.
        _logger.TicketStoreTableStorageIntialized(RedactSecrets(options.ConnectionString));
    }

    /// <inheritdoc />
    /// <summary>Gets the key from ticket by using a <see cref="Guid" /> value to ensure uniqueness.</summary>
    /// <param name="ticket">The <see cref="AuthenticationTicket" />.</param>
    /// <returns>The <see cref="string" />.</returns>
    protected override string GetKeyFromTicket(AuthenticationTicket ticket) => $"{ticket?.Principal?.Claims?.FirstOrDefault(x => x.Type == "name")?.Value ?? "unknown"}-{Guid.NewGuid()}".Sha512(HashEncoding.Hex);

    /// <inheritdoc />
    public override async Task RenewAsync(string key, AuthenticationTicket ticket)
    {
        var value = SerializeToBytes(ticket);

        try
        {
            // A key that fails table key validation is skipped without error, so nothing is
            // written for it.
            if (TableStorageValidator.ValidTableKey(key))
            {
                await base.RenewAsync(key, ticket);
            }
        }
        catch (Exception ex)
        {
            // Failures are logged with secrets masked and rethrown, so the caller sees them; the
            // Redis hybrid store logs and continues instead.
            _logger.AccessingTicketStoreFailed(RedactSecrets(_options.ConnectionString), ex.ToString());

            throw;
        }
    }

    /// <inheritdoc />
    public override async Task<AuthenticationTicket> RetrieveAsync(string key)
    {
        AuthenticationTicket value = null;

        try
        {
            // An invalid key leaves the value null, the same result as a missing session.
            if (TableStorageValidator.ValidTableKey(key))
            {
                value = await base.RetrieveAsync(key);
            }
        }
        catch (Exception ex)
        {
            _logger.AccessingTicketStoreFailed(RedactSecrets(_options.ConnectionString), ex.ToString());

            throw;
        }

        return value;
    }

    /// <inheritdoc />
    public override async Task RemoveAsync(string key)
    {
        try
        {
            // Removing with an invalid key does nothing.
            if (TableStorageValidator.ValidTableKey(key))
            {
                await base.RemoveAsync(key);
            }
        }
        catch (Exception ex)
        {
            _logger.AccessingTicketStoreFailed(RedactSecrets(_options.ConnectionString), ex.ToString());

            throw;
        }
    }
}
