/*
 * Reports a drawer latch that failed to open. After the length check against 3 and the base
 * construction of cabinet and address, the reason is read from field 2 into State, with Unknown as
 * the fallback argument.
 */
using System;

using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportDrawerOpen : FailReportAddress
    {
        public const string FrameId = "FRdo";

        public FailReportDrawerOpen(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportDrawerOpen ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new FailReportDrawerOpen(frame)
            {
                State = frame.GetCharEnum(2, DrawerOpenFailed.Unknown)
            };
        }

        public DrawerOpenFailed State { get; private set; }

        public override Exception GetError()
        {
            // The reason text is the enum name of State, or its number if that value has no name.
            return new ReportException($"Drawer {CabinetId}:{Address} failed to open the latch. Reason: {State}", this);
        }
    }
}
