/*
 * Reports that a drawer's identifier changed, with the old value in field 2 and the new one in
 * field 3. Both are parsed as hexadecimal after a length check against 4, and cabinet and address
 * come from fields 0 and 1.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportDrawerIdChanged : InfoReportAddress
    {
        public const string FrameId = "IRd?";

        public InfoReportDrawerIdChanged(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportDrawerIdChanged ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 4);
            return new InfoReportDrawerIdChanged(frame)
            {
                PreviousUID = Convert.ToUInt32(frame[2], 16),
                ActualUID = Convert.ToUInt32(frame[3], 16)
            };
        }

        public uint PreviousUID { get; set; }
        public uint ActualUID { get; set; }
    }
}
