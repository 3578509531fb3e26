/*
 * Carries a cost allocation name and whether it is physical.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class CostAllocationView
    {
        public String Name { get; set; }
        public Boolean IsPhysical { get; set; }
    }
}
