using Eldatix.TorvaNia.Caching.Azure.Storage.Options;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using TestSupport;
using Xunit;

namespace TorvaNia.Logging.Tests;

/// <summary>
/// Tests in the Azurite collection share one emulator fixture and never run in parallel with each
/// other.
/// </summary>
[Collection("Azurite")]
public class CacheTests
{
    /// <summary>
    /// Moved forward by hand, so expiry can be tested without waiting.
    /// </summary>
    private sealed class TestClock : ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }

    private readonly Azurite _azurite;

    public CacheTests(Azurite azurite)
    {
        _azurite = azurite;
    }

    [Fact]
    public void TableCacheStoresSlidesExpiresAndRemoves()
    {
        var clock = new TestClock();
        var services = new ServiceCollection();
        services.AddAzureTableStorageCache(options =>
        {
            options.ConnectionString = _azurite.ConnectionString;
            options.TableName = "cache";
            options.PartitionKey = "tests";
            options.SystemClock = clock;
        });
        using var provider = services.BuildServiceProvider();
        var cache = provider.GetRequiredService<IDistributedCache>();

        cache.Set("ticket", new byte[] { 1, 2 }, new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(20) });
        cache.Set("short", new byte[] { 3 }, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });

        // A read 15 minutes later slides the ticket on by another 20 minutes.
        clock.UtcNow = clock.UtcNow.AddMinutes(15);
        Assert.Equal(new byte[] { 1, 2 }, cache.Get("ticket"));
        // Its absolute lifetime of 5 minutes ran out at minute 5.
        Assert.Null(cache.Get("short"));

        // Minute 30 is past the first 20-minute window, but still inside the window the read at
        // minute 15 slid on to minute 35.
        clock.UtcNow = clock.UtcNow.AddMinutes(15);
        Assert.Equal(new byte[] { 1, 2 }, cache.Get("ticket"));

        cache.Remove("ticket");
        Assert.Null(cache.Get("ticket"));
        // An absolute expiration already in the past is refused, not stored.
        Assert.Throws<ArgumentOutOfRangeException>(() =>
            cache.Set("past", new byte[] { 4 }, new DistributedCacheEntryOptions { AbsoluteExpiration = clock.UtcNow.AddMinutes(-1) }));
    }
}
