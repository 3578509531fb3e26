/*
 * Reads field 0 of a failure frame into CabinetId once, during construction, for every
 * cabinet-scoped failure report derived from it.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCabinet : FailReport, ICabinetReport
    {
        public FailReportCabinet(FrameResponse frame)
            : base(frame)
        {
            CabinetId = frame.Get(0);
        }

        public short CabinetId { get; }
    }
}
