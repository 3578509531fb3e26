/*
 * Exposes named JSON sections, stored as strings in a module context's settings, either as a
 * JObject or deserialized into T. Each public method null-checks the context and picks
 * RequiredSettings or Settings, then passes them to one of two private cores. The cores check the
 * key, look up the string and parse it. A blank stored value yields null or default(T) rather than
 * an error.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Eldatix.CD.Module.Context
{
  public static class CDModuleContextJsonExtension
  {
    /// <summary>
    /// Reads from RequiredSettings, but uses the same core as GetSection, so an empty value still
    /// returns null instead of throwing.
    /// </summary>
    public static JObject GetRequiredSection
    (
      this CDModuleContext context,
      string key
    )
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      return GetSectionCore(context.RequiredSettings, key);
    }

    /// <summary>
    /// Passing null for serializerSettings selects the camel-case defaults declared at the end of
    /// the class.
    /// </summary>
    public static T GetRequiredSection<T>
    (
      this CDModuleContext context,
      string key,
      JsonSerializerSettings serializerSettings = null
    )
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      return GetSectionCore<T>(context.RequiredSettings, serializerSettings, key);
    }

    public static JObject GetSection
    (
      this CDModuleContext context,
      string key
    )
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      return GetSectionCore(context.Settings, key);
    }

    public static T GetSection<T>
    (
      this CDModuleContext context,
      string key,
      JsonSerializerSettings serializerSettings = null
    )
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }

      return GetSectionCore<T>(context.Settings, serializerSettings, key);
    }

    private static JObject GetSectionCore
    (
      IReadOnlyDictionary<string, string> settings,
      string key
    )
    {
      if (settings == null)
      {
        throw new ArgumentNullException(nameof(settings));
      }

      if (String.IsNullOrWhiteSpace(key))
      {
        throw new ArgumentException("Value cannot be null or whitespace.", nameof(key));
      }

      // The dictionary indexer is used directly, so a missing key is not turned into null here;
      // the indexer's own behaviour applies.
      var sectionJson = settings[key];
      if (!String.IsNullOrWhiteSpace(sectionJson))
      {
        // JObject.Parse accepts only a JSON object, so a stored array such as [1,2] fails here.
        return JObject.Parse(sectionJson);
      }

      return null;
    }

    private static T GetSectionCore<T>
    (
      IReadOnlyDictionary<string, string> settings,
      JsonSerializerSettings serializerSettings,
      string key
    )
    {
      if (settings == null)
      {
        throw new ArgumentNullException(nameof(settings));
      }

      if (String.IsNullOrWhiteSpace(key))
      {
        throw new ArgumentException("Value cannot be null or whitespace.", nameof(key));
      }

      var sectionJson = settings[key];
      if (String.IsNullOrWhiteSpace(sectionJson))
      {
        // For T = int, a blank value returns 0 and not an error.
        return default(T);
      }

      // A new serializer is built on every call, while the static default settings object is
      // shared by all calls.
      var serializer = JsonSerializer.Create(serializerSettings ?? DefaultSerializerSettings);
      using (var stringReader = new StringReader(sectionJson))
      using (var reader = new JsonTextReader(stringReader))
      {
        return serializer.Deserialize<T>(reader);
      }
    }

    /// <summary>
    /// The camel-case resolver maps a property such as MaxCount to the JSON name maxCount.
    /// </summary>
    private static readonly JsonSerializerSettings DefaultSerializerSettings = new JsonSerializerSettings
    {
      ContractResolver = new CamelCasePropertyNamesContractResolver()
    };
  }
}
