/*
 * Reads field 0 of an information frame into CabinetId for every cabinet-scoped information
 * report.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportCabinet : InfoReport, ICabinetReport
    {
        public InfoReportCabinet(FrameResponse frame) : base(frame)
        {
            CabinetId = frame.Get(0);
        }

        public short CabinetId { get; }
    }
}
