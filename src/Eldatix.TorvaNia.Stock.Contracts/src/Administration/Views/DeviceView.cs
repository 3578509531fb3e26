/*
 * Presents a device with its last sync time, its status, its linked stock, and storage and lock
 * flags. On each call, GetAuthorizedViewInfo builds a new one-entry array that pairs Id with the
 * Device type. The entry therefore carries whatever Id holds at call time.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class DeviceView : IAuthorizedViewEntity
    {
        public String Id { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.Id, typeof(Device))
            };
        }


        public String Name { get; set; }

        public DateTimeOffset? LastSynchronizedOn { get; set; }

        public DeviceStatus? Status { get; set; }

        public Boolean IsSynchronizationDelayed { get; set; }

        public String StockId { get; set; }

        public String StockName { get; set; }

        public Boolean IsOpenStorageDevice { get; set; }

        public Boolean IsStorageDeviceDefined { get; set; }
        public Boolean IsLocked { get; set; }
        public Boolean IsCloud { get; set; }
        public Boolean HasEditableStorageDevice { get; set; }
    }
}
