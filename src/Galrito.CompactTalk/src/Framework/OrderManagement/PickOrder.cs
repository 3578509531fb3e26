using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Framework.OrderManagement
{
    /// <summary>
    /// Contains information about an order.
    /// </summary>

    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    [Serializable]
    [DebuggerDisplay("Id = {Id}, Elevator = {ElevatorName}, Opening = {ServiceOpening}, Tray = {TrayNo}, Status = {Status}")]
    public class PickOrder : ICloneable
    {
        #region Constants

        /// <summary>
        /// The WR_ texts are ready-made values for WaitReason. The constructor never sets
        /// WaitReason, so a new order has it null until one of these is assigned.
        /// </summary>
        public const string WR_SELECTION = "Waiting to be selected for dispatch";
        public const string WR_ACTIVATION = "Waiting to be activated";
        public const string WR_COMMUNICATION = "Communication error";
        public const string WR_CLIENT_CONFIRMATION = "Waiting to be confirmed by client";
        public const string WR_OPERATIOR_ACKNOWLEDGE = "Waiting to be acknowledged by operator";
        public const string WR_CLIENT_ACKNOWLEDGE = "Waiting to be acknowledged by client";
        public const string WR_QUEUE_FULL = "PLC queue was is full";
        public const string WR_PLC_QUEUE = "Another tray at opening";
        public const string WR_DRIVER_BUSY = "Driver is busy";
        public const string WR_BORROW_IN_PROGRESS = "Borrow in progress";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Default contructor.
        /// </summary>
        public PickOrder()
        {
            // Every string the data contract carries starts as empty text rather than null. Only
            // WaitReason and Source are left null.
            TransId = "";
            ElevatorName = "";
            TrayNo = 0;
            TrayCoord = "";
            // The default order is served at opening 1, not 0.
            ServiceOpening = 1;
            Priority = 0;
            ArtNo = "";
            ArtDescr = "";
            Quantity = 0;
            // The default order is an OUT order with no-return-of-tray off (0).
            Mode = OrderMode.OUT;
            NoReturnOfTray = 0;
            Job = "";
            Info1 = "";
            Info2 = "";
            Info3 = "";
            Info4 = "";
            Info5 = "";
            CurrentBoxName = "";
            // New orders start as Posted, a status IsDeletable accepts, so they can be removed
            // until dispatch moves them on.
            Status = OrderStatus.Posted;
            // Local time, not UTC. Compare it only with other local timestamps.
            CreatedTime = System.DateTime.Now;
            // By default the requested Quantity is checked against the panel quantity; set false
            // to skip that check.
            UsePanelQuantity = true;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set if the order is from an external importer.
        /// </summary>
        [DataMember]
        public bool IsImported { get; set; }

        /// <summary>
        /// Database primary key
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// ExternalId id of the order
        /// </summary>
        [DataMember]
        public string TransId { get; set; }

        /// <summary>
        /// Name of the elevator that will receive the request.
        /// </summary>
        [DataMember]
        public string ElevatorName { get; set; }

        /// <summary>
        /// The number of the tray in which the articles should be picked.
        /// </summary>
        [DataMember]
        public int TrayNo { get; set; }

        /// <summary>
        /// Tray coordinate e.g "S"
        /// </summary>
        [DataMember]
        public string TrayCoord { get; set; }

        /// <summary>
        /// The number of the opening where the articles should be served.
        /// </summary>
        [DataMember]
        public int ServiceOpening { get; set; }

        /// <summary>
        /// Time priority of the order, typically a correct time in unix time.
        /// </summary>
        [DataMember]
        public long Priority { get; set; }

        /// <summary>
        /// Article id
        /// </summary>
        [DataMember]
        public string ArtNo { get; set; }

        /// <summary>
        /// Artcile description
        /// </summary>
        [DataMember]
        public string ArtDescr { get; set; }

        /// <summary>
        /// The requested quantity.
        /// </summary>
        [DataMember]
        public float Quantity { get; set; }

        /// <summary>
        /// This is the acknowledged quantity from the iControl (LC).
        /// </summary>
        [DataMember]
        public float AckQuantity { get; set; }

        /// <summary>
        /// extAckQuantity is the quantity that the external application acknowledge.
        /// </summary>
        [DataMember]
        public float ExtAckQuantity { get; set; }

        /// <summary>
        /// The order mode.
        /// </summary>
        [DataMember]
        public OrderMode Mode { get; set; }

        /// <summary>
        /// The operation mode (no return of tray mode). 0 = off, 1 = after order, 2 = after quantity.
        /// </summary>
        [DataMember]
        public int NoReturnOfTray { get; set; }

        /// <summary>
        /// Job number.
        /// </summary>
        [DataMember]
        public string Job { get; set; }

        /// <summary>
        /// User defined field.
        /// </summary>
        [DataMember]
        public string Info1 { get; set; }

        /// <summary>
        /// User defined field.
        /// </summary>
        [DataMember]
        public string Info2 { get; set; }

        /// <summary>
        /// User defined field.
        /// </summary>
        [DataMember]
        public string Info3 { get; set; }

        /// <summary>
        /// User defined field.
        /// </summary>
        [DataMember]
        public string Info4 { get; set; }

        /// <summary>
        /// User defined field.
        /// </summary>
        [DataMember]
        public string Info5 { get; set; }

        /// <summary>
        /// Box name for the current box.
        /// </summary>
        [DataMember]
        public string CurrentBoxName { get; set; }

        /// <summary>
        /// The current status of the order.
        /// </summary>
        [DataMember]
        public OrderStatus Status { get; set; }

        /// <summary>
        /// The time at which the order was created.
        /// </summary>
        [DataMember]
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// The reason why the order is waiting.
        /// </summary>
        [DataMember]
        public string WaitReason { get; set; }

        /// <summary>
        /// Synchronization timestamp, used by the synchronizer.
        /// </summary>
        [IgnoreDataMember]
        public long Timestamp { get; set; }

        /// <summary>
        /// Set if an client application has acknowledged the order.
        /// </summary>
        [IgnoreDataMember]
        public bool ExternallyAcknowledged { get; set; }

        /// <summary>
        /// If true, the quantity attribute of the order is used when 
        /// comparing with panel quantity. If false the requested quantity
        /// is by-passed.
        /// </summary>
        [IgnoreDataMember]
        public bool UsePanelQuantity { get; set; }

        /// <summary>
        /// Set when an order has to be confirmed by a client.
        /// </summary>
        [IgnoreDataMember]
        public bool WaitingForClientConfirmation { get; set; }

        /// <summary>
        /// the name off the order source "empty for regular pick orders".
        /// </summary>
        [IgnoreDataMember]
        public string Source { get; set; }

        /// <summary>
        /// States if the order can be deleted or not.
        /// </summary>
        [IgnoreDataMember]
        public bool IsDeletable
        {
            get
            {
                // Only these four statuses allow deletion; any other status returns false. A new
                // OrderStatus value stays non-deletable until it is added here.
                return Status == OrderStatus.Posted || Status == OrderStatus.Selected || Status == OrderStatus.Refused || Status == OrderStatus.TaskDone;
            }
        }

        #endregion Properties
        #region ICloneable Members

        /// <summary>
        /// Shallow copy of every field, including those kept out of the data contract (Timestamp,
        /// Source, the acknowledge flags). Strings are immutable, so assigning a string property on
        /// the clone leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
