using System;
using System.Text;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Paging position of an offset-based query: how many items to skip and how many to take. It
    /// travels to the client as a base64 text.
    /// </summary>
    public sealed class ContinuationToken
    {
        [JsonProperty("skip")]
        public int Skip { get; private set; }

        [JsonProperty("limit")]
        public int Limit { get; private set; }

        [JsonProperty("path")]
        public string Path { get; private set; }

        public static ContinuationToken Create(int skip, int limit, string path)
        {
            return new ContinuationToken { Skip = skip, Limit = limit, Path = path };
        }

        /// <summary>
        /// Null for an empty or unreadable token.
        /// </summary>
        public static ContinuationToken Parse(string continuationToken)
        {
            if (string.IsNullOrWhiteSpace(continuationToken))
            {
                return null;
            }

            try
            {
                var json = Encoding.UTF8.GetString(Convert.FromBase64String(continuationToken));
                var token = JsonConvert.DeserializeObject<ContinuationToken>(json);
                return token != null && token.Skip >= 0 && token.Limit > 0 ? token : null;
            }
            catch (FormatException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public override string ToString()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }
    }
}
