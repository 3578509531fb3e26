/*
 * Handles the "WRcs" warning. It carries a compartment location, and the message shows Row and
 * Column, for example "C7".
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportCompartmentOpened : WarningReportCompartment
    {
        public const string FrameId = "WRcs";

        public WarningReportCompartmentOpened(FrameResponse frame) : base(frame)
        {
        }

        public static WarningReportCompartmentOpened ParseFrameReport(FrameResponse frame)
        {
            return new WarningReportCompartmentOpened(frame);
        }

        public override Exception GetWarning() => new ReportException(
            $"{CabinetId}:{Address} Drawer tried to open a Compartment but there's Compartment {Row}{Column} still open.", this);
    }
}
