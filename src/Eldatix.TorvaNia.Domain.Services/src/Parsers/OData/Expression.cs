using System;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// Expression class
    /// </summary>
    /// <seealso cref="Eldatix.TorvaNia.Domain.Services.Parsers.OData.IPart" />
    public class Expression : IPart
    {
        /// <summary>
        /// The key
        /// </summary>
        public string Key;

        /// <summary>
        /// The value
        /// </summary>
        public string Value;

        /// <summary>
        /// The operand
        /// </summary>
        public string Operand;

        /// <summary>
        /// Static variable initialized for Key Regex pattern
        /// </summary>
        static readonly Regex _keyRegex = new Regex(@"\s*(?<Key>[^$]+)\b\s*(?<Oper>eq|ne|le|ge|gt|lt)\s*(?<Value>.+)(\s*(eq|ne|le|ge|gt|lt))??", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Initializes a new instance of the <see cref="Expression"/> class.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public Expression(string expression)
        {
            // A null expression throws here. Inside ExpressionParser that exception is caught and
            // stored as ParsingError.
            expression = expression.Trim();

            // Operators match in any case, and Operand keeps the text as written. When nothing
            // matches, every group value is empty, so Key, Value and Operand all end up as empty
            // strings.
            var match = _keyRegex.Match(expression);

            //Key
            Key = match.Groups["Key"].Value.Trim();
            //Value
            Value = match.Groups["Value"].Value.Trim();

            if (Value.StartsWith("'") && Value.EndsWith("'"))
            {
                // Only values quoted at both ends lose their quotes: 'Acme' becomes Acme, while a
                // quoted 'null' stays the text null.
                Value = Value.Substring(1, Value.Length -2);
            }
            else if (Value.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                // An unquoted null in any case becomes a real null, which ToString prints as an
                // empty string.
                Value = null;
            }

            //Operand
            Operand = match.Groups["Oper"].Value;
        }

        #region IPart Members

        /// <summary>
        /// Gets or sets a value indicating whether this IPart is operand.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this IPart is operand; otherwise, <c>false</c>.
        /// </value>
        public bool IsOperand
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Key + " " + Operand + " " + Value;
        }
    }
}
