/*
 * Handles the "WRds" warning. It carries only a cabinet and address, which the message names as
 * the drawer that is still open.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportDrawerOpened : WarningReportAddress
    {
        public const string FrameId = "WRds";

        public WarningReportDrawerOpened(FrameResponse frame) : base(frame)
        {
        }

        public static WarningReportDrawerOpened ParseFrameReport(FrameResponse frame)
        {
            return new WarningReportDrawerOpened(frame);
        }

        public override Exception GetWarning() => new ReportException(
            $"Tried to open a Drawer but there's a Drawer {CabinetId}:{Address} still open.", this);
    }
}
