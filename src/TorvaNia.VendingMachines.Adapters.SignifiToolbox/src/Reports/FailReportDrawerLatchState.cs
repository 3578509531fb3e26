/*
 * Reports a failed drawer latch read. ParseFrameReport checks the length against 3, lets the base
 * constructors read cabinet and address, then sets State from field 2 with Unknown as the fallback
 * argument.
 */
using System;

using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportDrawerLatchState : FailReportAddress
    {
        public const string FrameId = "FRds";

        public FailReportDrawerLatchState(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportDrawerLatchState ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new FailReportDrawerLatchState(frame)
            {
                State = frame.GetCharEnum(2, DrawerLatchStatusFailed.Unknown)
            };
        }

        public DrawerLatchStatusFailed State { get; private set; }

        public override Exception GetError()
        {
            // State is interpolated by its enum name, or by its number when the value has no name.
            return new ReportException($"Drawer position {CabinetId}:{Address} latch status failed on read. Latch status is {State}", this);
        }
    }
}
