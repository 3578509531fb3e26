using System;
using System.Text;
using Galrito.CompactTalk.Framework.Utilities;

namespace Galrito.CompactTalk.Framework.Drivers
{
    // A request to an external device
    public class IORequest
    {
        // Returns the time the request was sent
        public DateTime SentTime { get; set; }

        // Returns the command string as supplied in constructor
        public string CommandString { get; set; }

        // Reads or sets the encoding to be used for sending request
        public Encoding Encoding { get; set; }

        // Reads or sets the command type
        public RequestType RequestType { get; set; }

        // Reads or sets the area of the IO-Server/PLC to access
        public RequestTargetArea TargetArea { get; set; }

        // Reads or sets the data included in a write request
        public ushort[] Data { get; set; }

        // Reads or sets the start address for IO-Server/PLC requests
        public ushort StartAddress { get; set; }

        // Reads or sets the quantity for read/write multiple requests
        public byte Quantity { get; set; }

        // Constructs a new instance of the IORequest class
        // @param commandString
        public IORequest(String commandString)
        {
            // Only CommandString is set here. Encoding, Data and the PLC fields keep their
            // defaults (null or zero), so this form suits text commands rather than register
            // access.
            CommandString = commandString;
        }

        // Constructs a new instance of the IORequest class
        // @param targetArea         Access target area in IO-Server/PLC.
        // @param requestType        Type of access to perform.
        // @param startAddress       Start address in IO-Server/PLC.
        // @param quantity           Number of values to read or write
        public IORequest(RequestTargetArea targetArea, RequestType requestType, ushort startAddress, byte quantity)
        {
            TargetArea = targetArea;
            RequestType = requestType;
            StartAddress = startAddress;
            // Allocates a zero-filled buffer of quantity entries, so a read has somewhere to put
            // its values and a write can be filled in place. A quantity of 0 gives an empty array.
            Data = new ushort[(int)quantity];
            Quantity = quantity;
        }

        // Constructs a new instance of the IORequest class
        // @param targetArea         Access target area in IO-Server/PLC.
        // @param requestType        Type of access to perform.
        // @param startAddress       Start address in IO-Server/PLC.
        // @param data               The value(s) to write to the IO-Server/PLC target area
        public IORequest(RequestTargetArea targetArea, RequestType requestType, ushort startAddress, ushort[] data)
        {
            TargetArea = targetArea;
            RequestType = requestType;
            StartAddress = startAddress;
            Data = data;
            // Quantity is data.Length cast to byte without a check, so the two agree only up to
            // 255 values. 256 values give Quantity 0, and 300 give 44. A null array throws here.
            Quantity = (byte)data.Length;
        }

        // Constructs a new instance of the IORequest class
        // @param requestType        Type of access to perform.
        // @param startAddress       Start address in IO-Server/PLC.
        // @param quantity           Number of values to read or write
        // Shortcut for IORequest(RequestTargetArea.Data, requestType, startAddress, quantity).
        // targetArea defaults to RequestTargetArea.Data
        public IORequest(RequestType requestType, ushort startAddress, byte quantity)
            : this(RequestTargetArea.Data, requestType, startAddress, quantity)
        {
        }

        // Constructs a new instance of the IORequest class
        // @param requestType        Type of access to perform.
        // @param startAddress       Start address in IO-Server/PLC.
        // @param data               The value(s) to write to the IO-Server/PLC target area
        // Shortcut for IORequest(RequestTargetArea.Data, requestType, startAddress, data).
        // targetArea defaults to RequestTargetArea.Data
        public IORequest(RequestType requestType, ushort startAddress, ushort[] data)
            : this(RequestTargetArea.Data, requestType, startAddress, data)
        {
        }
    }
}
