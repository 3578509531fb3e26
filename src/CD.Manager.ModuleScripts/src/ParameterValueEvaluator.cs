/*
 * Fills bracketed placeholders in string argument values with values from
 * PackageRoot\Config\Settings.json under the module folder. It then removes every argument whose
 * value is null. If that file is missing, nothing changes.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal class ParameterValueEvaluator
    {
        public void Replace(string moduleDirectory, System.Collections.Generic.IList<IArgument> arguments)
        {
            var filePath = Path.Combine(moduleDirectory, @"PackageRoot\Config\Settings.json");
            if (!File.Exists(filePath))
            {
                return;
            }

            var text = File.ReadAllText(filePath);
            var serializer = new JavaScriptSerializer();
            // The cast requires the JSON document to have an object at the top level.
            var d = (System.Collections.Generic.Dictionary<string, object>)serializer.DeserializeObject(text);
            // The match is non-greedy, so "[a]-[b]" yields the keys "a" and "b" separately.
            var rx = new Regex(@"\[(?<valueName>.+?)\]");

            foreach (var arg in arguments)
            {
                // Only string values are searched for placeholders. Other values keep their
                // existing values.
                if (arg.Value is string stringValue)
                {
                    foreach (Match match in rx.Matches(stringValue))
                    {
                        var key = match.Groups["valueName"]?.Value;
                        var replacement = match.Value;

                        if (!d.TryGetValue(key, out var o))
                        {
                            o = null;
                        }

                        // A missing key and a non-string JSON value, such as a number or boolean,
                        // both leave newValue null.
                        var newValue = o as string;
                        if (newValue != null)
                        {
                            // Every occurrence of the placeholder is replaced, then leading and
                            // trailing quotes are trimmed. For example, "\"[Dir]\"" with Dir =
                            // "out" becomes "out".
                            newValue = (arg.Value as string)?.Replace(replacement, newValue).TrimStart('\'', '"').TrimEnd('\'', '"');
                        }

                        // A failed lookup sets Value to null. The next placeholder then reads a
                        // null Value, so the argument stays null and is removed below. A value
                        // that ends up empty also becomes null.
                        arg.Value = Normalize(newValue);
                    }
                }
            }

            // remove all inflicted arguments
            foreach (var arg in arguments.Where(x => x.Value == null).ToList())
            {
                // Removal goes through the ToList snapshot, so the list being enumerated is never
                // changed. Removing from the host's collection also clears each argument's
                // ExecutionHost.
                arguments.Remove(arg);
            }
        }

        private static string Normalize(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return value;
        }
    }
}
