/*
 * Base for stock operations such as picks, returns and restocks, with item, location, device,
 * quantity and user. Serials live in one semicolon-joined string, which serializers skip in favor
 * of the SerialNumbers list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseOperationEntity : Entity {
        public string ItemId { get; set; }
        [IgnoreDataMember]
        public string SerialNumber { get; set; }
        public ICollection<string> SerialNumbers {
            // Empty parts are dropped, so "A;;B" gives A and B, and a null string gives an empty
            // array.
            get { return (this.SerialNumber?.Split(new string[] {SerialNumberSeparator}, StringSplitOptions.RemoveEmptyEntries) ?? new string[0]); }
            set {
                this.SerialNumber = string.Join(SerialNumberSeparator, value ?? new string[0]);
                // An empty join, from null or empty input, stores null instead of an empty string.
                if (string.IsNullOrEmpty(this.SerialNumber))
                {
                    this.SerialNumber = null;
                }
            }
        }

        public const string SerialNumberSeparator = ";";
        public string StockLocationId { get; set; }
        public LocationAssignmentRule? LocationRule { get; set; }
        public string DeviceId { get; set; }
        public int Quantity { get; set; }
        public string UserName { get; set; }
        public string UserGroupName { get; set; }
    }
}
