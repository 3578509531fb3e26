/*
 * Defines the frame constants of the lock board protocol and builds command frames in this layout:
 * start bytes, length, cabinet, command, data, and an XOR checksum.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    public class ProtocolConfig
    {
        public static readonly byte[] StartBytes = { 0x57, 0x4B, 0x4C, 0x59 }; // WKLY

        public enum Command : byte
        {
            ControlSingleLED = 0xF0,
            ControlMultipleLEDs = 0xF1,
            ControlSingleLock = 0xF2,
            ControlMultipleLocks = 0xF3,
            ReadSingleLockStatus = 0xF4,
            ReadAllLockStatus = 0xF5
        }

        /// <summary>
        /// Drawer magnet lock index.
        /// </summary>
        public const byte LockIndexDrawer = 0x15;

        public const byte LEDStateOn = 0x01;

        public const byte LEDStateOff = 0x00;

        public const byte MaxBoardDrawerAddress = 0x10;

        public const byte MaxLockIndexLocation = 0x14;

        /// <summary>
        /// Header(4 bytes) + Length(1) + Position(1) + Command(1) + Status(1) +  Check Sum(1)
        /// </summary>
        public const int MinFrameSize = 9;

        public static byte[] BuildCommand(Command command, byte cabinetId, byte boardDrawerNo, byte? lockIndex = null)
        {
            // The data field is the board or drawer number, followed by the lock index when one is
            // given.
            var dataField = new List<byte>(1) { boardDrawerNo };
            if (lockIndex != null)
            {
               dataField.Add(lockIndex.Value);
            }

            var data = StartBytes.ToList();
            // The length counts the whole frame: 9 bytes with no lock index and 10 bytes with one.
            data.Add((byte)(StartBytes.Length + 1 /* Length */ + 1 /*position */ + dataField.Count + 1 /* command */ + 1 /* Check Sum = xor on all command but except check-sum byte */));
            // The cabinet id goes in the position byte.
            data.Add(cabinetId);
            data.Add((byte)command);
            data.AddRange(dataField);
            // The checksum is the XOR of every byte before it, so XOR over the whole finished
            // frame gives zero.
            data.Add(ProtocolHelper.CalculateChecksum(data.ToArray()));

            return data.ToArray();
        }
    }
}
