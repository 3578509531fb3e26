/*
 * An ordered path of cost allocation steps; ToString joins each step's text with slashes and
 * treats a null Steps collection as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class CostAllocationPath
    {
        public string Id { get; set; }

        public ICollection<CostAllocationPathStep> Steps { get; set; }

        public override string ToString()
        {
            return string.Join("/", Steps ?? Array.Empty<CostAllocationPathStep>());
        }
    }
}
