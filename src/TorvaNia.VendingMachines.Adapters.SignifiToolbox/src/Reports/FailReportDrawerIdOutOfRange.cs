/*
 * Reports a drawer address that the toolbox rejected as out of range, after a length check against
 * 2; cabinet and address come from fields 0 and 1.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportDrawerIdOutOfRange : FailReportAddress
    {
        public const string FrameId = "FRd?";

        public static FailReportDrawerIdOutOfRange ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            return new FailReportDrawerIdOutOfRange(frame);
        }

        public FailReportDrawerIdOutOfRange(FrameResponse frame)
            : base(frame)
        {
        }

        public override Exception GetError()
        {
            // The bound of 12 appears only in the text, and nothing here compares Address with it.
            return new ReportException($"Drawer {CabinetId}:{Address} is out of range (max 12)", this);
        }
    }
}
