/*
 * Declares the callbacks an elevator device uses to report stop codes, returned and arrived
 * orders, tray height and weight, opening mode and user changes, and acknowledgements, each taking
 * the reporting BasicElevatorDevice first. It also declares the enums for opening mode, elevator
 * mode, order type, acknowledgement type and tray view side.
 */
using System.Collections.Generic;

using Galrito.CompactTalk.Configuration;

namespace Galrito.CompactTalk.Framework.Devices
{
    public delegate void OnStopCodesChanged( BasicElevatorDevice elevator, List<StopCode> stopCodes );
    public delegate void OnOrderReturned(BasicElevatorDevice elevator, int orderId, string transId, float AckQuantity);
    public delegate void OnOrderAtPlace( BasicElevatorDevice elevator, int orderId );
    public delegate void OnTrayHeightChanged( BasicElevatorDevice elevator, int tray, int height );
    public delegate void OnTrayWeightChanged( BasicElevatorDevice elevator, int tray, int weight );
    public delegate void OnOpeningModeChanged( BasicElevatorDevice elevator, int opening, OpeningMode mode, bool enabled );
    public delegate void OnOpeningUserChanged( BasicElevatorDevice elevator, int opening, string user );
    public delegate void OnAcknowledge( BasicElevatorDevice elevator, int orderId, float quantity, AckType ackType );

    [System.Runtime.Serialization.DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public enum OpeningMode
    {
        [System.Runtime.Serialization.EnumMember]
        Unknown,
        [System.Runtime.Serialization.EnumMember]
        Local,
        [System.Runtime.Serialization.EnumMember]
        Remote,
        /// <summary>
        /// EmptyRemoval has no EnumMember attribute, so a data-contract serializer accepts only the
        /// three marked values.
        /// </summary>
        EmptyRemoval,
    }

    /// <summary>
    /// These enums set no explicit values, so their numbers follow declaration order starting at
    /// zero.
    /// </summary>
    public enum ElevatorMode
    {
        Unknown,
        Auto,
        Manual,
        Teach,
        LoadTray,
        Optimize,
        Test
    }

    public enum ElevatorOrderType
    {
        In,
        InNoReturn,
        Out,
        OutNoReturn,
        BorrowOut,
        BorrowIn
    }
    
    public enum AckType
    {
        None,
        OrderDone,
        InventDone,
        DoInvent,
    }

    public enum TrayViewPosition
    {
        Front,
        Rear
    }
}
