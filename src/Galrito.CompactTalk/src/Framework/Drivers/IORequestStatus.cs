using System;

namespace Galrito.CompactTalk.Framework.Drivers
{
    public enum RequestTargetArea
    {
        Data = 0,   /// This is the kind of communication an elevator uses to process orders.
        Memory,     /// This is the kind of communication the HMI uses to obtain details of composition data.
    }

    public enum IOConnectionError
    {
        Success = 0,
        ConnectionError,
        InitializationError,
        DatabaseError,
    }

    /// <summary>
    /// Ok is 0, so a zero or default status reads as success. IOConnectionError.Success follows the
    /// same rule.
    /// </summary>
    public enum IORequestStatus
    {
        Ok = 0,
        ConectionError,
        SendError,
        ReceiveError,
        ProtocolError,
        SendTimeout,
        ReceiveTimeout,
        Refused,
        QueueFull,
        Busy,
        BorrowInProgress,
    }

    // Attention! Don't change the order of the enum elements!
    // These enum values are leaked to the customer's DB.  
    public enum RequestType
    {
        /// <summary>
        /// Stored values are Command 0, Read 1 and Write 2, so new members belong after Write.
        /// </summary>
        Command,
        Read,
        Write,
    }
}
