/*
 * Splits an argument string into Argument objects using one regular expression, built once in the
 * static constructor from the prefixes --, - and /. Each match gives a prefixed name, the bare
 * name after the prefix and an optional value that follows whitespace. Empty captures are stored
 * as null.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal static class ArgumentParser
    {
        private static readonly string[] ParameterPrefixes;

        private const string PrefixedParamNameGroupName = "PrefixedName";
        private const string ParamNameGroupName = "Name";
        private const string ParamValueGroupName = "Value";

        /// <summary>
        /// Format slots: {0} is the prefix alternation, {1} captures the prefix plus the name, {2}
        /// captures the name alone and {3} captures the optional whitespace-separated value.
        /// </summary>
        private const string ParseArgumentsRegExTemplate = @"(?<{1}>(?:{0})(?<{2}>\S+))(?:\s+(?<{3}>(?!:{0})\S+))?";

        private static Regex _parseRegEx;

        static ArgumentParser()
        {
            ParameterPrefixes = new[] { "--", "-", "/" };
            // Longer prefixes are tried first, so "--Verbose" reads as prefix "--" and name
            // "Verbose" rather than prefix "-" and name "-Verbose". OrderByDescending is stable,
            // so "-" and "/" keep their order.
            var prefix = string.Join("|", ParameterPrefixes.OrderByDescending(x => x.Length).Select(x => Regex.Escape(x)));
            _parseRegEx = new Regex(string.Format(ParseArgumentsRegExTemplate, prefix, PrefixedParamNameGroupName, ParamNameGroupName, ParamValueGroupName));
        }

        public static Argument[] Parse(string args)
        {
            // Null input gives an empty array. An empty string also gives an empty array, because
            // it has no matches.
            if (args == null)
            {
                return new Argument[0];
            }

            return _parseRegEx.Matches(args)
                .Cast<Match>()
                .Select(x =>
                {
                    // An unmatched optional value group has an empty Value, which Normalize turns
                    // into null. For example, "-Name x" gives Name "Name", PrefixedName "-Name"
                    // and Value "x".
                    var paramName = Normalize(x.Groups[ParamNameGroupName]?.Value);
                    var prefixedParamName = Normalize(x.Groups[PrefixedParamNameGroupName]?.Value);
                    var paramValue = Normalize(x.Groups[ParamValueGroupName]?.Value);

                    return new Argument { Name = paramName, PrefixedName = prefixedParamName, Value = paramValue };
                })
                .ToArray();
        }

        private static string Normalize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return text;
        }
    }
}
