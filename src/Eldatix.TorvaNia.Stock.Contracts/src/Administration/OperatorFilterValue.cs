/*
 * Couples an integer with a ComparisonOperator, and the filters use it for ItemCriticalLevel.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class OperatorFilterValue
    {
        public Int32 Value { get; set; }
        public ComparisonOperator Operator { get; set; }
    }
}
