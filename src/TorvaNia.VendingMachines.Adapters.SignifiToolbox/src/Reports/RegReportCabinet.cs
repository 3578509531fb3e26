/*
 * Reads field 0 of a register frame into CabinetId for cabinet-scoped register reports.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class RegReportCabinet : RegReport, ICabinetReport
    {
        public short CabinetId { get; }

        public RegReportCabinet(FrameResponse frame) : base(frame)
        {
            CabinetId = frame.Get(0);
        }
    }
}
