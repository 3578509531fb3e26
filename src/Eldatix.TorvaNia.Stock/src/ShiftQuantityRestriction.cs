/*
 * Quantity restriction with an optional From and To, either of which may be null.
 */
using System;

namespace Eldatix.TorvaNia.Stock
{
    public class ShiftQuantityRestriction : QuantityRestriction
    {
        public DateTime? From { get; set; }

        public DateTime? To { get; set; }
    }
}
