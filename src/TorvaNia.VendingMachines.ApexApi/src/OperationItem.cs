/*
 * State of one pick flow kept in PickSync: the barcode and last name of its temporary user, the
 * location, the start time, the collected transactions, and whether LocationClosed has fired.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Collections.Generic;
    using Eldatix.TorvaNia.VendingMachines;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    public class OperationItem
    {
        public DateTime StartedFrom { get; set; }

        public PickItemLocation CurrentLocation{ get; set; }

        public string BarCode { get; set; }

        public string LastName { get; set; }

        public string FlowType { get; set; }

        public bool LocationCloseFired { get; set; }

        public ICollection<OperationTransaction> Transactions { get; set; }
    }
}
