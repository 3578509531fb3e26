/*
 * Builds the debugger text for an Argument: the prefixed name, or "<null>" if it is missing,
 * followed by the value and separated by one space.
 */
namespace Eldatix.CD.Manager.ModuleScripts
{
    internal static class DebuggerDisplayExtensions
    {
        private const string NULL = "<null>";

        public static string GetDebuggerDisplay(this Argument argument)
        {
            if (argument == null)
            {
                return null;
            }

            return Join(argument.PrefixedName ?? NULL, argument.Value?.ToString());
        }

        /// <summary>
        /// Empty strings count as missing. If either part is missing, the other is returned on its
        /// own, e.g. ("-v", null) gives "-v". If both are present the result is "-v x".
        /// </summary>
        private static string Join(string text1, string text2)
        {
            text1 = Normalize(text1);
            text2 = Normalize(text2);

            if (text1 == null || text2 == null)
            {
                return text1 ?? text2;
            }

            return text1 + " " + text2;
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
