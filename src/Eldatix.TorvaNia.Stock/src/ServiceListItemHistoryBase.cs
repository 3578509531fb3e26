/*
 * History record shape for a service list line: a typed Quantity at a non-nullable Date, tied to
 * the line by a string id and an unserialized integer id.
 */
using System;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class ServiceListItemHistoryBase : Entity
    {
        public string ServiceListItemId { get; set; }

        [IgnoreDataMember]
        public int ServiceListItemInternalId { get; set; }

        public ServiceListItemHistoryType Type { get; set; }

        public int Quantity { get; set; }

        public DateTimeOffset Date { get; set; }
    }
}
