/*
 * Pairs a vendor id with the order code and bar code used for that vendor.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class VendorItemView
    {
        public String VendorId { get; set; }

        public String OrderCode { get; set; }

        public String BarCode { get; set; }
    }
}
