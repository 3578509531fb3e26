namespace Galrito.CompactTalk.Framework.Drivers
{
    ///<summary>
    ///This class provides support for the CommBase version of Driver, to avoid magic numbers.
    ///</summary>
    public class CommBase
    {

        // The ASCII enum is used to represent the basic ASCII TYPE charaters, used by CommBase.
        public enum ASCII : byte {
            /// <summary>
            /// Each member equals its ASCII code point. The byte base type lets a value be cast
            /// straight into a frame buffer.
            /// </summary>
            NULL = 0,
            SOH = 1,
            STX = 2,
            ETX = 3,
            EOT = 4,
            ENQ = 5,
            ACK = 6,
            BELL = 7,
            BS = 8,
            HT = 9,
            LF = 10,
            VT = 11,
            FF = 12,
            CR = 13,
            SO = 14,

            SI = 15,
            DC1 = 17,
            DC2 = 18,
            DC3 = 19,
            DC4 = 20,
            NAK = 21,
            SYN = 22,
            ETB = 23,
            CAN = 24,
            EM = 25,
            SUB = 26,
            ESC = 27,
            FS = 28,
            GS = 29,
            RS = 30,
            US = 31,
            /// <summary>
            /// SP and DEL are the only members outside the 0..31 control range.
            /// </summary>
            SP = 32,
            DEL = 127
        };
    }
}
