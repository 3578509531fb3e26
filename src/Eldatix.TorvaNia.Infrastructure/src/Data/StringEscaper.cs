namespace Eldatix.TorvaNia.Infrastructure.Data
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Class for escaping and unescaping strings such that they don't conflict with GROUP BY placeholders
    /// </summary>
    public sealed class StringEscaper
    {
        private readonly char _escapeCharacter;
        private readonly string _escapeSequenceFormat;
        private readonly Regex _escapingRegex;
        private readonly Regex _unescapingRegex;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringEscaper"/> class.
        /// </summary>
        /// <param name="escapeCharacter">The escape character</param>
        /// <param name="escapedCharacters">Characters which should marked for escaping</param>
        public StringEscaper(char escapeCharacter, params string[] escapedCharacters)
        {
            // At least one entry is required; without one the escaping pattern would be empty.
            if (escapedCharacters == null || !escapedCharacters.Any())
            {
                throw new ArgumentException("escapedCharacters");
            }
            
            _escapeCharacter = escapeCharacter;
            // An escape sequence is the escape character, the decimal character code, then the
            // escape character again. With '~', "#" becomes "~35~".
            _escapeSequenceFormat = _escapeCharacter + "{0}" + _escapeCharacter;
            // Each entry is a literal alternative. Only the first character of a match is encoded.
            _escapingRegex = new Regex(string.Join("|", escapedCharacters.Select(part => "(" + Regex.Escape(part) + ")")));
            // Any text of the form escape character, digits, escape character is decoded. Round
            // trips therefore hold only if the escape character itself is among the escaped
            // characters.
            _unescapingRegex = new Regex(_escapeCharacter + @"\d*" + _escapeCharacter);
        }

        /// <summary>
        /// Replaces escaped characters with escape sequence in such way that GROUP BY placeholder format is not broken
        /// </summary>
        /// <param name="input">String which should get escaped</param>
        /// <returns>Escaped string</returns>
        public string EscapeString(string input)
        {
            return _escapingRegex.Replace(input, match => string.Format(_escapeSequenceFormat, (int)match.Value.First()));
        }

        /// <summary>
        /// Replaces escape sequences in a string with the original characters
        /// </summary>
        /// <param name="input">String which should get unscaped</param>
        /// <returns>Unescaped string</returns>
        public string UnescapeString(string input)
        {
            // Trimming leaves the decimal code: "~35~" becomes "#".
            return _unescapingRegex.Replace(input, match => ((char)int.Parse(match.Value.Trim(_escapeCharacter))).ToString());
        }
    }
}
