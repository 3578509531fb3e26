/*
 * Parses and checks response frames and converts between bytes and hex text. ParseFrame checks the
 * minimum size, the start bytes and the declared length, copies the data field that follows the
 * command byte, and compares the last byte within the declared length against the XOR of the bytes
 * before it. FrameParseResult returns the position byte, the command, the data field, its first
 * byte as the status, and an error text. On failure the data field stays empty.
 */
using System;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    public static class ProtocolHelper
    {
        public static FrameParseResult ParseFrame(byte[] frame)
        {
            if (frame == null || frame.Length < ProtocolConfig.MinFrameSize)
            {
                return new FrameParseResult { IsValid = false, ErrorMessage = "Frame too short" };
            }

            if (frame.Length < 4
                || frame[0] != ProtocolConfig.StartBytes[0] || frame[1] != ProtocolConfig.StartBytes[1]
                || frame[2] != ProtocolConfig.StartBytes[2] || frame[3] != ProtocolConfig.StartBytes[3])
            {
                return new FrameParseResult { IsValid = false, ErrorMessage = "Invalid start bytes" };
            }

            var length = frame[4];
            // Bytes after the declared length are ignored, so a buffer that holds extra trailing
            // data still parses.
            if (frame.Length < length)
            {
                return new FrameParseResult { IsValid = false, ErrorMessage = "Frame length mismatch" };
            }

            // The data length is the declared length minus 8. For example, a declared length of 9
            // gives one data byte at index 7 and the checksum at index 8.
            int dataFieldLength = length - ProtocolConfig.StartBytes.Length - 1 /* Length */ - 1 /* Position */ - 1 /* Check Sum */ - 1;
            if (dataFieldLength < 0)
            {
                return new FrameParseResult { IsValid = false, ErrorMessage = "Frame length mismatch" };
            }
            var dataField = new byte[dataFieldLength];
            Array.Copy(frame, 7, dataField, 0, dataFieldLength);

            var receivedChecksum = frame[length - 1];
            var calculationData = new byte[length - 1];
            Array.Copy(frame, 0, calculationData, 0, length - 1);
            var calculatedChecksum = CalculateChecksum(calculationData);
            bool isValid = receivedChecksum == calculatedChecksum;
            return new FrameParseResult
            {
                IsValid = isValid,
                BoardAddress = frame[5],
                Command = frame[6],
                DataField = dataField,
                StatusByte = dataField.Length >= 1 ? dataField[0] : (byte)0,
                ErrorMessage = isValid ? null : "Checksum mismatch"
            };
        }

        /// <summary>
        /// Needs a data field of at least 4 bytes and reads its fourth byte. A null or shorter
        /// field counts as not locked.
        /// </summary>
        public static bool IsLocked(byte[] frameDataField) => frameDataField != null && frameDataField.Length > 3 && frameDataField[3] != 0x00;

        /// <summary>
        /// Writes upper-case pairs separated by spaces, such as "0A FF", which HexStringToBytes
        /// reads back.
        /// </summary>
        public static string BytesToHexString(byte[] bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));

        public static byte[] HexStringToBytes(string hexString)
        {
            // Spaces and dashes are removed first. The remaining text is read in pairs of digits,
            // so an odd digit count makes the last Substring call throw.
            hexString = hexString.Replace(" ", "").Replace("-", "");
            return Enumerable.Range(0, hexString.Length)
              .Where(x => x % 2 == 0)
              .Select(x => Convert.ToByte(hexString.Substring(x, 2), 16))
              .ToArray();
        }

        public static byte CalculateChecksum(byte[] data)
        {
            // XOR of all bytes; an empty array gives 0. For example, {0x01, 0x02, 0x04} gives
            // 0x07.
            byte checksum = 0;
            foreach (byte b in data)
            {
                checksum ^= b;
            }
            return checksum;
        }
    }

    public class FrameParseResult
    {
        public bool IsValid { get; set; }

        public byte BoardAddress { get; set; }

        public byte Command { get; set; }

        public byte[] DataField { get; set; } = Array.Empty<byte>();

        public byte StatusByte { get; set; }

        public string ErrorMessage { get; set; }
    }
}
