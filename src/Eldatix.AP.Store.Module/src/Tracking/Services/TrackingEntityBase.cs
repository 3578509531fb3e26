using System;
using Microsoft.WindowsAzure.Storage.Table;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Entity Description
    /// </summary>
    public class TrackingEntityBase : TableEntity
    {
        /// <summary>
        /// The parameterless constructor lets the table storage SDK create instances when it reads
        /// rows back.
        /// </summary>
        public TrackingEntityBase()
        {
        }

        public TrackingEntityBase(RequestData requestData)
        {
            // Rows are partitioned by the day of the timestamp as an eight-digit yyyyMMdd string;
            // GetRequestData gives a UTC timestamp, so days are UTC days.
            PartitionKey = requestData.Timestamp.Date.ToString("yyyyMMdd");
            // The time left until DateTime.MaxValue shrinks as the timestamp grows, so newer rows
            // get smaller leading text. The GUID keeps keys unique when timestamps are equal.
            RowKey = (DateTime.MaxValue - requestData.Timestamp.DateTime) + Guid.NewGuid().ToString();
            SessionId = requestData.SessionId;
            IpAddress = requestData?.IpAddress;
            User = requestData?.User;
        }

        /// <summary>
        /// Session ID if available for associating the user to a track session
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// IP Address of tracked request
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Username of tracked request
        /// </summary>
        public string User { get; set; }
    }
}
