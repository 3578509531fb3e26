/*
 * Lists an item's assignment to a device with its quantity limits, its consignment and
 * satellite-ordering flags, and both the ids and the full Item and Device objects.
 * GetAuthorizedViewInfo returns two entries built from ItemId and DeviceId, not from the objects,
 * so the entries follow the id properties even when the objects are set. MinQuantity and Version
 * are nullable, while MaxQuantity and OrderPoint are not.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ItemDeviceAssignmentListView : IAuthorizedViewEntity
    {
        public String Id { get; set; }

        public Int32? Version { get; set; }

        public Int32? MinQuantity { get; set; }

        public Int32 MaxQuantity { get; set; }

        public Int32 OrderPoint { get; set; }

        public String ServiceAddonInformation { get; set; }

        public Boolean IsConsignment { get; set; }

        public Boolean OrderDirectlyToSatellite { get; set; }

        public String ItemId { get; set; }

        public Item Item { get; set; }

        public String DeviceId { get; set; }

        public Device Device { get; set; }

        public Boolean IsDeviceLocked { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.ItemId, typeof(Item)),
                new AuthorizedViewInfo(this.DeviceId, typeof(Device))
            };
        }
    }
}
