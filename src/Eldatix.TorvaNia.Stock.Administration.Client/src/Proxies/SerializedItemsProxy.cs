/*
 * Carries one row per serialized item instance, with item data, custom fields, vendor, serial
 * number and state, stock, device and location. It also holds loan and service-trigger dates,
 * remaining pick counters, and a ServiceItem group with service list, order and calibration
 * details.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class SerializedItemsProxy
    {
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

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// IsAssembly and HasServiceCalibration are the only non-nullable flags, and both read as
        /// false when unset.
        /// </summary>
        public bool IsAssembly
        {
            get;
            set;
        }

        public string CustomField1
        {
            get;
            set;
        }

        public string CustomField2
        {
            get;
            set;
        }

        public string CustomField3
        {
            get;
            set;
        }

        /// <summary>
        /// Holds extra key/value data in the same IDictionary&lt;string, object&gt; form the
        /// DictionaryExtensions readers accept.
        /// </summary>
        public IDictionary<string, object> ExtraFields
        {
            get;
            set;
        }

        public string VendorId
        {
            get;
            set;
        }

        public string VendorOrderCode
        {
            get;
            set;
        }

        public string ManufacturerId
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public string InstanceStatus
        {
            get;
            set;
        }

        public string AvailabilityState
        {
            get;
            set;
        }

        public string StockId
        {
            get;
            set;
        }

        public string StockName
        {
            get;
            set;
        }

        public string DeviceId
        {
            get;
            set;
        }

        public string DeviceName
        {
            get;
            set;
        }

        public string StorageDeviceName
        {
            get;
            set;
        }

        public string StockLocationId
        {
            get;
            set;
        }

        public string StockLocationName
        {
            get;
            set;
        }

        /// <summary>
        /// LoanTimeEnds, ServiceTriggerDate, LastService and TargetServiceDate are all nullable
        /// DateTimeOffset values, so each may be absent on its own.
        /// </summary>
        public DateTimeOffset? LoanTimeEnds
        {
            get;
            set;
        }

        public DateTimeOffset? ServiceTriggerDate
        {
            get;
            set;
        }

        /// <summary>
        /// TimePickedRemaining and NumberOfPicksRemaining are nullable ints with no unit stored
        /// alongside them.
        /// </summary>
        public int? TimePickedRemaining
        {
            get;
            set;
        }

        public int? NumberOfPicksRemaining
        {
            get;
            set;
        }

        #region ServiceItem

        public DateTimeOffset? LastService
        {
            get;
            set;
        }

        public string ServiceListId
        {
            get;
            set;
        }

        public string ServiceOrderId
        {
            get;
            set;
        }

        public bool HasServiceCalibration
        {
            get;
            set;
        }

        public DateTimeOffset? TargetServiceDate
        {
            get;
            set;
        }

        #endregion
    }
}
