using Newtonsoft.Json;

namespace Eldatix.CD.Manager.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Escapes the text for use inside a JSON string literal (without the enclosing quotes).
        /// </summary>
        public static string EscapeJsonString(this string value)
        {
            if (value == null)
                return null;

            var quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
