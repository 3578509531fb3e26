/*
 * Pairs a manufacturer id with the order code used for that manufacturer.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class ManufacturerItemView
    {
        public String ManufacturerId { get; set; }

        public String OrderCode { get; set; }
    }
}
