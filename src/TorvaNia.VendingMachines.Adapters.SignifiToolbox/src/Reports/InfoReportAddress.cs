/*
 * Adds the drawer address from field 1, read after the InfoReportCabinet constructor has taken
 * field 0.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportAddress : InfoReportCabinet, IAddressReport
    {
        public InfoReportAddress(FrameResponse frame)
            : base(frame)
        {
            Address = frame.Get(1);
        }

        public short Address { get; }
    }
}
