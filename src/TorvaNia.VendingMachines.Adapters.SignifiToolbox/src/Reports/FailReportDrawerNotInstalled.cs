/*
 * Reports that the addressed drawer is not installed, after checking the length against 2 and
 * taking cabinet and address from fields 0 and 1 through the base constructors.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportDrawerNotInstalled : FailReportAddress
    {
        public const string FrameId = "FRdp";

        public FailReportDrawerNotInstalled(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportDrawerNotInstalled ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            return new FailReportDrawerNotInstalled(frame);
        }

        public override Exception GetError()
        {
            return new ReportException($"Drawer {CabinetId}:{Address} is not installed", this);
        }
    }
}
