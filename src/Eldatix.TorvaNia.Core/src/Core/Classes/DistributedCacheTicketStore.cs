using System.Security.Claims;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Caching.Distributed;

namespace Eldatix.TorvaNia.Core.Classes;

/// <summary>Defines and abstract implementation of <see cref="ITicketStore" /> for using an <see cref="IDistributedCache" />.</summary>
/// <seealso cref="ITicketStore" />
public abstract class DistributedCacheTicketStore : ITicketStore
{
    /// <summary>
    /// Prefix for keys built by the default GetKeyFromTicket; subclasses that override key building
    /// do not use it.
    /// </summary>
    private const string KeyPrefix = "AuthSessionStore";

    private readonly IDistributedCache _cache;
    
    /// <summary>Initializes a new instance of the <see cref="DistributedCacheTicketStore" /> class.</summary>
    /// <param name="cache">The <see cref="IDistributedCache" />.</param>
    protected DistributedCacheTicketStore(IDistributedCache cache) => _cache = cache;
    
    /// <inheritdoc />
    public virtual async Task<string> StoreAsync(AuthenticationTicket ticket)
    {
        // Each call gets a new Guid, so two sign-ins by the same name get separate entries.
        var key = GetKeyFromTicket(ticket);

        // Storing goes through the virtual RenewAsync, so the validation, logging and backup of
        // subclasses also apply to the first write.
        await RenewAsync(key, ticket);

        return key;
    }

    /// <inheritdoc />
    public virtual async Task RenewAsync(string key, AuthenticationTicket ticket)
    {
        var options = new DistributedCacheEntryOptions();
        var expiresUtc = ticket.Properties.ExpiresUtc;

        // Without ExpiresUtc the entry gets no absolute expiration and lives as long as the
        // cache's own defaults allow.
        if (expiresUtc.HasValue)
        {
            options.SetAbsoluteExpiration(expiresUtc.Value);
        }

        var value = SerializeToBytes(ticket);
        
        await _cache.SetAsync(key, value, options);
    }

    /// <inheritdoc />
    public virtual async Task<AuthenticationTicket> RetrieveAsync(string key)
    {
        var value = await _cache.GetAsync(key);
        // A missing entry returns null bytes, which turns into a null ticket rather than an
        // exception.
        var ticket = DeserializeFromBytes(value);

        return ticket;
    }

    /// <inheritdoc />
    public virtual async Task RemoveAsync(string key) => await _cache.RemoveAsync(key);

    /// <summary>Gets a <see cref="string" /> representing a key that uses a <see cref="Guid" /> value to ensure uniqueness.</summary>
    /// <param name="ticket">The <see cref="AuthenticationTicket" />.</param>
    /// <returns>The <see cref="string" />.</returns>
    protected virtual string GetKeyFromTicket(AuthenticationTicket ticket) => $"{KeyPrefix}-{ticket?.Principal?.Claims?.FirstOrDefault(x => x.Type == "name")?.Value ?? "unknown"}-{Guid.NewGuid()}";

    /// <summary>
    /// Serializes the specified <see cref="AuthenticationTicket"/> to a <see cref="byte" /> array.
    /// </summary>
    /// <param name="source">The <see cref="AuthenticationTicket"/> to serialize.</param>
    /// <returns>The byte array representing the <see cref="AuthenticationTicket"/>.</returns>
    protected static byte[] SerializeToBytes(AuthenticationTicket source) => TicketSerializer.Default.Serialize(source);

    /// <summary>
    /// Deserializes the specified byte array to a <see cref="AuthenticationTicket"/>.
    /// </summary>
    /// <param name="source">The byte array representing the <see cref="AuthenticationTicket"/>.</param>
    /// <returns>A <see cref="AuthenticationTicket"/>.</returns>
    protected static AuthenticationTicket DeserializeFromBytes(byte[] source) => source == null ? null : TicketSerializer.Default.Deserialize(source);

    /// <summary>Masks keys and passwords in a connection string so it can be logged.</summary>
    /// <param name="connectionString">The connection string.</param>
    /// <returns>The connection string without its secrets.</returns>
    protected static string RedactSecrets(string connectionString) =>
        connectionString is null
            ? null
            : Regex.Replace(connectionString, @"(?<=(AccountKey|SharedAccessSignature|SharedAccessKey|Password|pwd)\s*=)[^;,]*", "***", RegexOptions.IgnoreCase);
}
