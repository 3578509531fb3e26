// Stand-in for the IdentityServer4.Contrib.RedisStore package (not the real package).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;

namespace IdentityServer4.Contrib.RedisStore
{
    public sealed class RedisOperationalStoreOptions
    {
        public string RedisConnectionString { get; set; }
    }

    public sealed class RedisCacheOptions
    {
        public string RedisConnectionString { get; set; }
    }

    public static class IdentityServerBuilderRedisExtensions
    {
        /// <summary>
        /// Keeps the persisted grants (codes, reference and refresh tokens, consents) in Redis.
        /// </summary>
        public static IIdentityServerBuilder AddOperationalStore(this IIdentityServerBuilder builder, Action<RedisOperationalStoreOptions> configure)
        {
            var options = new RedisOperationalStoreOptions();
            configure(options);
            var multiplexer = new Lazy<IConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(options.RedisConnectionString));
            builder.Services.AddSingleton<IPersistedGrantStore>(_ => new RedisPersistedGrantStore(multiplexer));
            return builder;
        }

        /// <summary>
        /// Keeps the identity server's caches (clients, resources) in Redis.
        /// </summary>
        public static IIdentityServerBuilder AddRedisCaching(this IIdentityServerBuilder builder, Action<RedisCacheOptions> configure)
        {
            var options = new RedisCacheOptions();
            configure(options);
            var multiplexer = new Lazy<IConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(options.RedisConnectionString));
            builder.Services.AddSingleton(multiplexer);
            builder.Services.AddSingleton(typeof(ICache<>), typeof(RedisCache<>));
            return builder;
        }
    }

    /// <summary>
    /// Grants as JSON under their key, expiring with the grant; a set per subject lists its keys.
    /// </summary>
    internal sealed class RedisPersistedGrantStore : IPersistedGrantStore
    {
        private readonly Lazy<IConnectionMultiplexer> _multiplexer;

        public RedisPersistedGrantStore(Lazy<IConnectionMultiplexer> multiplexer)
        {
            _multiplexer = multiplexer;
        }

        private IDatabase Database => _multiplexer.Value.GetDatabase();

        private static string GrantKey(string key) => $"grant:{key}";

        private static string SubjectKey(string subjectId) => $"subject:{subjectId}";

        public async Task StoreAsync(PersistedGrant grant)
        {
            TimeSpan? expiry = grant.Expiration.HasValue ? grant.Expiration.Value - DateTime.UtcNow : null;
            await Database.StringSetAsync(GrantKey(grant.Key), JsonSerializer.Serialize(grant), expiry);
            if (!string.IsNullOrEmpty(grant.SubjectId))
            {
                await Database.SetAddAsync(SubjectKey(grant.SubjectId), grant.Key);
            }
        }

        public async Task<PersistedGrant> GetAsync(string key)
        {
            var value = await Database.StringGetAsync(GrantKey(key));
            return value.IsNullOrEmpty ? null : JsonSerializer.Deserialize<PersistedGrant>(value.ToString());
        }

        public async Task<IEnumerable<PersistedGrant>> GetAllAsync(string subjectId)
        {
            var grants = new List<PersistedGrant>();
            foreach (var key in await Database.SetMembersAsync(SubjectKey(subjectId)))
            {
                var grant = await GetAsync(key.ToString());
                if (grant == null)
                {
                    await Database.SetRemoveAsync(SubjectKey(subjectId), key);
                }
                else
                {
                    grants.Add(grant);
                }
            }

            return grants;
        }

        public async Task RemoveAsync(string key)
        {
            var grant = await GetAsync(key);
            await Database.KeyDeleteAsync(GrantKey(key));
            if (!string.IsNullOrEmpty(grant?.SubjectId))
            {
                await Database.SetRemoveAsync(SubjectKey(grant.SubjectId), key);
            }
        }

        public Task RemoveAllAsync(string subjectId, string clientId) => RemoveAllAsync(subjectId, clientId, null);

        public async Task RemoveAllAsync(string subjectId, string clientId, string type)
        {
            foreach (var grant in (await GetAllAsync(subjectId)).Where(x => x.ClientId == clientId && (type == null || x.Type == type)))
            {
                await RemoveAsync(grant.Key);
            }
        }
    }

    /// <summary>
    /// The identity server's cache of one item type, as JSON with the given expiration.
    /// </summary>
    internal sealed class RedisCache<T> : ICache<T> where T : class
    {
        private readonly Lazy<IConnectionMultiplexer> _multiplexer;
        private readonly string _prefix = $"cache:{typeof(T).FullName}:";

        public RedisCache(Lazy<IConnectionMultiplexer> multiplexer)
        {
            _multiplexer = multiplexer;
        }

        public async Task<T> GetAsync(string key)
        {
            var value = await _multiplexer.Value.GetDatabase().StringGetAsync(_prefix + key);
            return value.IsNullOrEmpty ? null : JsonSerializer.Deserialize<T>(value.ToString());
        }

        public Task SetAsync(string key, T item, TimeSpan expiration)
        {
            return _multiplexer.Value.GetDatabase().StringSetAsync(_prefix + key, JsonSerializer.Serialize(item), expiration);
        }
    }
}
