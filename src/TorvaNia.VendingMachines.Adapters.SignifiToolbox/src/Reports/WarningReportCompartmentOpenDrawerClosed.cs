/*
 * Handles the "WRcD" warning, which has cabinet and address only. It is the one warning here
 * marked Suppress, so ThrowOnWarnings ignores it unless throwSuppressed is true.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportCompartmentOpenDrawerClosed : WarningReportAddress
    {
        public const string FrameId = "WRcD";

        public WarningReportCompartmentOpenDrawerClosed(FrameResponse frame) : base(frame)
        {
        }

        public static WarningReportCompartmentOpenDrawerClosed ParseFrameReport(FrameResponse frame)
        {
            return new WarningReportCompartmentOpenDrawerClosed(frame);
        }

        public override bool Suppress => true;

        public override Exception GetWarning() =>
            new ReportException($"{CabinetId}:{Address} Drawer is closed while a compartment is still opened.", this);
    }
}
