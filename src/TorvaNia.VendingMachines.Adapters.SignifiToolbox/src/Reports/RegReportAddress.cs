/*
 * Adds the drawer address from field 1 after RegReportCabinet has read field 0.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class RegReportAddress : RegReportCabinet, IAddressReport
    {
        public short Address { get; }

        public RegReportAddress(FrameResponse frame) : base(frame)
        {
            Address = frame.Get(1);
        }
    }
}
