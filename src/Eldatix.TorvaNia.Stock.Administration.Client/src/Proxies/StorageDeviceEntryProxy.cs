/*
 * Carries one storage device entry under a device id, with name, type, status and manufacturer.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class StorageDeviceEntryProxy
    {
        public string DeviceId
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string Manufacturer
        {
            get;
            set;
        }

        /// <summary>
        /// Tray grid size is held as text, not as numeric dimensions.
        /// </summary>
        public string TrayGridSize
        {
            get;
            set;
        }
    }
}
