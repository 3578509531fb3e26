using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// ExpressionParser class
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>
        /// The expression
        /// </summary>
        private string _expression;
        /// <summary>
        /// The index
        /// </summary>
        private int _index;

        /// <summary>
        /// Parses the specified odata expression.
        /// </summary>
        /// <param name="odataExpression">The odata expression.</param>
        /// <returns>ExpressionParser instance</returns>
        public static ExpressionParser Parse(string odataExpression)
        {
            var parser = new ExpressionParser(odataExpression);

            parser.BuildExpressionTree();

            return parser;
        }

        /// <summary>
        /// The list
        /// </summary>
        PartList _list = new PartList();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParser"/> class.
        /// </summary>
        /// <param name="odataExpression">The odata expression.</param>
        private ExpressionParser(string odataExpression)
        {
            _expression = odataExpression;
        }

        /// <summary>
        /// Gets the parsing error.
        /// </summary>
        /// <value>
        /// The parsing error.
        /// </value>
        public Exception ParsingError
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the expression tree.
        /// </summary>
        /// <value>
        /// The expression tree.
        /// </value>
        public PartList ExpressionTree
        {
            get
            {
                return _list;
            }
        }

        /// <summary>
        /// Parses the specified expression.
        /// </summary>
        private void BuildExpressionTree()
        {
            // Null or blank input leaves the tree empty and ParsingError null, so an empty tree
            // with no error means there was nothing to parse.
            if (string.IsNullOrWhiteSpace(_expression))
            {
                return;
            }

            try
            {
                Process(_expression, ref _index, _list);
            }
            catch (Exception ex)
            {
                // Any exception is kept rather than thrown, and the partial tree is cleared.
                // Callers see either a full tree or an empty one with ParsingError set.
                ParsingError = ex;
                _index = 0;
                _list.Clear();
            }
        }

        /// <summary>
        /// Reads the expression to operand.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="index">The index.</param>
        /// <returns>expression and operand.</returns>
        private static (string expression, Operand operand) ReadToOperand(string expression, ref int index)
        {
            var sb = new StringBuilder();

            var hasOr = false;
            var hasAnd = false;

            var length = expression.Length;

            while (index < length)
            {
                // Matching is on the characters read so far, ignoring case. The first "or" or "and"
                // that is a whole word (whitespace before it, whitespace or the end of input after
                // it) ends the read, so names and values such as Order or Brand stay whole.
                sb.Append(expression[index++]);

                var wordEnds = index >= length || char.IsWhiteSpace(expression[index]);

                if (wordEnds && sb.Length >= 3 && char.IsWhiteSpace(sb[sb.Length - 3]) && char.ToLower(sb[sb.Length - 2]) == 'o' && char.ToLower(sb[sb.Length - 1]) == 'r')
                {
                    hasOr = true;
                    break;
                }

                if (wordEnds && sb.Length >= 4 && char.IsWhiteSpace(sb[sb.Length - 4]) && char.ToLower(sb[sb.Length - 3]) == 'a' && char.ToLower(sb[sb.Length - 2]) == 'n' && char.ToLower(sb[sb.Length - 1]) == 'd')
                {
                    hasAnd = true;
                    break;
                }
            }
            
            // The operator text is cut off and returned as the shared Operand instance. Example:
            // from "Name eq 'x' and Age gt 3" this returns "Name eq 'x' " with And, leaving index
            // at " Age gt 3". A null operand means the input ran out.
            return (hasOr ? sb.ToString().Substring(0, sb.Length - 2) : hasAnd ? sb.ToString().Substring(0, sb.Length - 3) : sb.ToString(), hasOr ? Operand.Or : hasAnd ? Operand.And : null);
        }

        /// <summary>
        /// Reads to brace.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="index">The index.</param>
        /// <param name="startExp">The start exp.</param>
        /// <param name="delimeter">The delimiter.</param>
        /// <returns></returns>
        private static string ReadToBrace(string expression, ref int index, string startExp, string delimeter)
        {
            // Depth starts from the "(" already read but not yet closed. The clamp keeps extra ")"
            // from making it negative, and zero means nothing more is read.
            var braceLevel = Math.Max(startExp.Count(x => x == '(') - startExp.Count(x => x == ')'), 0);

            var currentChar = '\x0';
            // ReadToOperand stripped the operator, so it is put back before reading on. A null
            // delimeter adds nothing.
            var sb = new StringBuilder(startExp + delimeter);
            var length = expression.Length;

            // Stops just after the matching ")" or at the end of input, whichever comes first.
            while (braceLevel > 0 && index < length)
            {
                sb.Append(currentChar = expression[index++]);

                if (currentChar == '(')
                {
                    braceLevel++;
                }
                else if (currentChar == ')')
                {
                    braceLevel--;
                }
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Processes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="index">The index.</param>
        /// <param name="list">The list.</param>
        private void Process(string expression, ref int index, IList<IPart> list)
        {
            //Expession finished
            if (index >= expression.Length)
            {
                return;
            }

            var (exp, operand) = ReadToOperand(expression, ref index);

            //inside brace
            if (exp.Contains("("))
            {
                var partList = new PartList();

                var createAsOneExp = false;

                var endBrace = ReadToBrace(expression, ref index, exp, operand?.Name);

                var insideBraceIndex = 0;

                // A whole group: the outer parentheses are dropped and the contents are parsed
                // into partList from their own index 0.
                if (endBrace.StartsWith("(") && endBrace.EndsWith(")"))
                {
                    endBrace = endBrace.Substring(1, endBrace.Length - 2);
                }
                else
                {
                    if (endBrace.StartsWith("("))
                    {
                        if (endBrace.EndsWith(Operand.Or.Name, StringComparison.OrdinalIgnoreCase) ||
                        endBrace.EndsWith(Operand.And.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            exp = exp.Trim();

                            // A single parenthesised comparison followed by an operator: "(a eq 1)
                            // or" becomes the Expression "a eq 1" plus Or, without a nested list.
                            Create(exp.Substring(1, exp.Length - 2), operand, list);

                            createAsOneExp = true;
                            
                        }
                    }

                    if (!createAsOneExp)
                    {
                        // The brace read added nothing here, e.g. a value such as 'a(b)' or a call
                        // such as tolower(Name), with or without an operator after it, so the text
                        // becomes one Expression followed by that operator.
                        if ((exp + operand?.Name).Trim() == endBrace.Trim())
                        {
                            exp = exp.Trim();
                            Create(exp, operand, list);
                            createAsOneExp = true;
                        }
                        else
                        {
                            // "and" or "or" inside parentheses that are not one whole group, e.g. an
                            // unclosed "(" or the value 'Drill (red or blue)'. Parsing this text
                            // again would read the same part each time until the stack overflows.
                            throw new FormatException("Cannot parse the parentheses in: " + endBrace);
                        }
                    }
                }

                if (!createAsOneExp)
                {
                    // Only a group gets the nested list; text created as one Expression adds none.
                    list.Add(partList);

                    Process(endBrace, ref insideBraceIndex, partList);

                    (exp, operand) = ReadToOperand(expression, ref index);

                    // Only the operator after the group is kept; it links the group to the next
                    // part.
                    if (operand != null)
                    {
                        list.Add(operand);
                    }

                }
            }
            else if (!string.IsNullOrWhiteSpace(exp))
            {
                Create(exp, operand, list);
            }

            // This is recursion, not a loop, so depth grows by one for each operator in the input.
            Process(expression, ref index, list);
        }

        /// <summary>
        /// Creates the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="operand">The operand.</param>
        /// <param name="list">The list.</param>
        private void Create(string expression, Operand operand, IList<IPart> list)
        {
            list.Add(new Expression(expression));
            if (operand != null)
            {
                list.Add(operand);
            }
        }
    }
}
