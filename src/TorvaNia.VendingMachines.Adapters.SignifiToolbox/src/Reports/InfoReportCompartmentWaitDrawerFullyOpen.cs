/*
 * Reports a compartment waiting for its drawer to open fully. After a length check against 3, it
 * adds nothing to the cabinet, address and position parsed by InfoReportCompartment.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportCompartmentWaitDrawerFullyOpen : InfoReportCompartment
    {
        public const string FrameId = "IRcw";

        public InfoReportCompartmentWaitDrawerFullyOpen(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportCompartmentWaitDrawerFullyOpen ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new InfoReportCompartmentWaitDrawerFullyOpen(frame);
        }
    }
}
