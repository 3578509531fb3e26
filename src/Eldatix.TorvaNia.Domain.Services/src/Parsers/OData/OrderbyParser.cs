/*
 * Splits an OData orderby string into QuerySort entries. Parse scans the characters once, tracking
 * parenthesis depth and the last top-level space, and hands each top-level comma-separated clause
 * to ParseClause. ParseClause reads the direction from the text after that space and the field
 * from the text before it, so commas inside parentheses stay in one clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Queries;

namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// OrderBy Parser Class
    /// </summary>
    public class OrderbyParser
    {
        /// <summary>
        /// Parses the specified orderby expression.
        /// </summary>
        /// <param name="orderbyExpression">The orderby expression.</param>
        /// <returns>The queue to be used for order by.</returns>
        public static QuerySort[] Parse(string orderbyExpression)
        {
            var expressions = new List<QuerySort>();
            var lastClauseStart = 0;
            int? lastSeparatorIndex = null;
            // Only the count matters: each '(' adds an entry and each ')' removes one, so a ')'
            // with no open '(' makes Dequeue throw InvalidOperationException.
            var braceQueue = new Queue<int>();

            for (var i = 0; i < orderbyExpression.Length; i++)
            {
                switch (orderbyExpression[i])
                {
                    case '*':
                    case '+':
                        continue;
                    case '(':
                        braceQueue.Enqueue(i);
                        continue;
                    case ')':
                        braceQueue.Dequeue();
                        continue;
                    case ' ':
                        // A space counts only at depth zero after non-blank clause text, so spaces
                        // after a comma are skipped; the last such space wins.
                        if (braceQueue.Count == 0 && !string.IsNullOrWhiteSpace(orderbyExpression.Substring(lastClauseStart, i - lastClauseStart)))
                        {
                            lastSeparatorIndex = i;
                        }

                        continue;
                    default:
                        if (orderbyExpression[i] != ',')
                        {
                            continue;
                        }

                        //ignore inside brace processing
                        if (braceQueue.Count == 0)
                        {
                            // For "Name desc, Age" the comma at 9 passes start 0, separator 4, end
                            // 8, giving Name Descending; the tail gives Age Ascending.
                            ParseClause(expressions, orderbyExpression, lastClauseStart, lastSeparatorIndex, i - 1);

                            lastClauseStart = i + 1;
                            lastSeparatorIndex = null;
                        }
                        break;
                }
            }

            // Empty input still adds one entry with an empty Field.
            ParseClause(expressions, orderbyExpression, lastClauseStart, lastSeparatorIndex, orderbyExpression.Length - 1);

            return expressions.ToArray();
        }

        /// <summary>
        /// Parses the clause.
        /// </summary>
        /// <param name="expressions">The expressions.</param>
        /// <param name="clause">The clause.</param>
        /// <param name="lastClauseStart">The last clause start.</param>
        /// <param name="lastSeparatorIndex">Index of the last separator.</param>
        /// <param name="i">The index.</param>
        private static void ParseClause(List<QuerySort> expressions, string clause, int lastClauseStart, int? lastSeparatorIndex, int i)
        {
            var sortDirecion = SortDirection.Ascending;

            // Any other word after the separator, such as asc, keeps Ascending but is still cut
            // from Field.
            if (lastSeparatorIndex != null && clause.Substring(lastSeparatorIndex.Value + 1, i - lastSeparatorIndex.Value).ToLowerInvariant().Trim() == "desc")
            {
                sortDirecion = SortDirection.Descending;
            }

            expressions.Add(new QuerySort { Field = clause.Substring(lastClauseStart, (lastSeparatorIndex ?? i + 1) - lastClauseStart).Trim(), Direction = sortDirecion});
        }
    }
}
