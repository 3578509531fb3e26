/*
 * Runs a second validation pass over keys whose results are not yet critical, and merges new
 * critical results into the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class EntityValidationResultExtensions
    {
        public static IDictionary<T, EntityValidationResult> AggregateCritical<T>(
            this IDictionary<T, EntityValidationResult> results, Func<IReadOnlyCollection<T>, IDictionary<T, EntityValidationResult>> aggregator)
        {
            // Keys are copied by ToArray before the loop below writes to results. Non-critical
            // results from the aggregator are dropped, so an entry changes only when it becomes
            // critical. The input dictionary itself is changed and returned.
            var additionalResults = aggregator(results.Where(x => !x.Value.IsCritical).Select(x => x.Key).ToArray())
                .Where(x => x.Value.IsCritical);

            foreach (var additionalResult in additionalResults)
            {
                results[additionalResult.Key] = additionalResult.Value;
            }

            return results;
        }
    }
}
