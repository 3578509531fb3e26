/*
 * Holds a settings object and a profile name, which defaults to "Default".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Eldatix.CD.Configuration.ApplySettings
{
  internal sealed class SetupDataInfo
  {
    [JsonProperty]
    public JObject Settings { get; set; }

    [JsonProperty]
    public string Profile { get; set; } = "Default";
  }
}
