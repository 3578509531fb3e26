/*
 * Reports a drawer's identifier. Cabinet and address come through the base constructors, and UID
 * is read from field 2 as hexadecimal, so "1A2B" becomes 6699.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportDrawerId : InfoReportAddress
    {
        public const string FrameId = "IRdi";

        public InfoReportDrawerId(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportDrawerId ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new InfoReportDrawerId(frame)
            {
                UID = Convert.ToUInt32(frame[2], 16)
            };
        }

        public uint UID { get; set; }
    }
}
