/*
 * Carries SAML relay state through a round trip while keeping its data on the server. EncodeAsync
 * stores a Saml2RelayCacheItem as JSON in the cache under a fresh GUID. It returns only that GUID,
 * wrapped in a Saml2RelayState, serialized to JSON, deflated and Base64-encoded. DecodeAsync
 * reverses the encoding, reads the GUID and fetches the cached item, so it must run within the
 * cache lifetime EncodeAsync sets.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using IdentityServer4.Services;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    /// <summary>
    /// Data kept in the cache for one relay round trip; it is never placed in the relay string
    /// itself.
    /// </summary>
    public class Saml2RelayCacheItem
    {
        public string ReturnUrl { get; set; }

        public string LogoutId { get; set; }

        public bool? UserValidationFailure { get; set; }
    }

    public class Saml2RelayState
    {
        public Saml2RelayState() { }

        public string Id { get; set; }

        public static async Task<string> EncodeAsync(ICache<string> cacheService, string returnUrl, string logoutId = null, bool? userValidationFailure = null)
        {
            var id = Guid.NewGuid().ToString();

            var cacheItem = new Saml2RelayCacheItem
            {
                LogoutId = logoutId,
                ReturnUrl = returnUrl,
                UserValidationFailure = userValidationFailure
            };

            var serialized = JsonConvert.SerializeObject(cacheItem);

            // The entry lives for one minute; a response arriving later decodes to null.
            await cacheService.SetAsync(id, serialized, TimeSpan.FromMinutes(1));

            return new Saml2RelayState { Id = id }.Compress();
        }

        public static async Task<Saml2RelayCacheItem> DecodeAsync(ICache<string> cacheService, string compressed)
        {
            // Empty or whitespace relay state yields null instead of a decoding error.
            if (string.IsNullOrWhiteSpace(compressed))
            {
                return null;
            }

            var memoryStreamTarget = new MemoryStream();

            using (var memoryStreamSource = new MemoryStream(Convert.FromBase64String(compressed)))
            using (var decompressedStream = new DeflateStream(memoryStreamSource, CompressionMode.Decompress))
            {
                decompressedStream.CopyTo(memoryStreamTarget);
            }

            memoryStreamTarget.Position = 0;

            using var reader = new StreamReader(memoryStreamTarget);

            var state = JsonConvert.DeserializeObject<Saml2RelayState>(reader.ReadToEnd());
            // If the JSON yields no state object, the lookup is made with a null key. A missing or
            // expired entry also makes the method return null.
            var serializedCacheItem = await cacheService.GetAsync(state?.Id);

            return serializedCacheItem is null
                ? null
                : JsonConvert.DeserializeObject<Saml2RelayCacheItem>(serializedCacheItem);
        }

        /// <summary>
        /// A GUID Id serializes as a small JSON object with one Id property, which is then
        /// deflated. The deflate stream is created with leaveOpen set, so disposing the writer
        /// flushes it before ms is read. Only the first Length bytes of the buffer are encoded.
        /// </summary>
        public string Compress()
        {
            var ms = new MemoryStream();

            using (var writer = new StreamWriter(new DeflateStream(ms, CompressionLevel.Optimal, true), new UTF8Encoding(false)))
            {
                writer.Write(JsonConvert.SerializeObject(this));
            }

            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length, Base64FormattingOptions.None);
        }
    }
}
