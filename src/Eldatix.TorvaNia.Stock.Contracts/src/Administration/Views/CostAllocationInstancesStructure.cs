/*
 * Groups a collection of CostAllocationInstance objects, exposed as Units, under one Id.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class CostAllocationInstancesStructure
    {
        public String Id { get; set; }
        public ICollection<CostAllocationInstance> Units { get; set; }
    }
}
