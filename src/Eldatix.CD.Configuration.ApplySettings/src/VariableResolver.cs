/*
 * Replaces bracketed references in a JSON object's string values with values picked by path from
 * another JSON object. A string that is exactly one "[path]" becomes the selected token itself and
 * keeps its JSON type. Brackets inside longer text are replaced with the token's string form.
 * Nested objects are walked recursively, but values inside arrays are not. A reference that
 * selects nothing is left as written and reported in the shared context's Errors.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
namespace Eldatix.CD.Configuration.ApplySettings
{
  public sealed class VariableResolver
  {
    /// <summary>
    /// Matches only when the whole string is a single reference. For example, "[db.port]" with
    /// {"db":{"port":5432}} becomes the number 5432, not a string.
    /// </summary>
    private static readonly Regex VariableRegex = new Regex(
      @"^\[([^\]]+)\]$",
      RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches every reference inside text. For example, "Host=[db.host];Port=[db.port]" becomes
    /// "Host=localhost;Port=5432".
    /// </summary>
    private static readonly Regex StringVariableRegex = new Regex(
      @"\[([^\]]+)\]",
      RegexOptions.Compiled | RegexOptions.CultureInvariant);
    public CDConfigurationContext Context { get; }

    public VariableResolver(CDConfigurationContext context)
    {
      if (context == null)
        throw new ArgumentNullException(nameof(context));

      Context = context;
    }

    public JObject ResolveVariablesFrom(JObject settings, JObject replacements)
    {
      if (settings == null)
        throw new ArgumentNullException(nameof(settings));

      if (replacements == null)
        throw new ArgumentNullException(nameof(replacements));

      // The caller's settings object is cloned first, so it is never modified.
      var result = (JObject) settings.DeepClone();

      foreach (var property in result.Properties())
      {
        ResolvePropertyValue(property, replacements);
      }

      return result;
    }

    private void ResolvePropertyValue(JProperty property, JObject replaceFrom)
    {
      if (property == null)
        throw new ArgumentNullException(nameof(property));

      if (replaceFrom == null)
        throw new ArgumentNullException(nameof(replaceFrom));

      if (property.Value.Type == JTokenType.String)
      {
        var value = property.Value.Value<string>();
        var variableMatch = VariableRegex.Match(value);

        if (variableMatch.Success)
        {
          var variableName = variableMatch.Groups[1].Value;
          var actualValue = replaceFrom.SelectToken(variableName);

          if (actualValue == null)
          {
            Context.Errors.Add($"Value '{variableName}' referenced in '{property.Path}' " +
              "does not exist.");
          }
          else
          {
            property.Value = actualValue;
          }
        }
        else
        {
          property.Value = StringVariableRegex.Replace(value, m =>
          {
            var variableName = m.Groups[1].Value;
            var actualValue = replaceFrom.SelectToken(variableName);

            if (actualValue == null)
            {
              Context.Errors.Add($"Value '{variableName}' referenced in '{property.Path}' " +
                "does not exist.");

              // Returning the matched text keeps the unresolved reference in the output.
              return m.Value;
            }

            return actualValue.ToString();
          });
        }
      }

      // This is not an else branch, so an object that was just substituted for a whole-value
      // reference is also walked, and any references inside it are resolved too.
      if (property.Value.Type == JTokenType.Object)
      {
        foreach (var childProperty in property.Value.Children<JProperty>())
        {
          ResolvePropertyValue(childProperty, replaceFrom);
        }
      }
    }
  }
}
