/*
 * Reports toolbox-wide totals, with field 0 as the cabinet count and field 1 as the drawer count.
 * It has no CabinetId, because field 0 means something else here.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportToolboxCabinets : InfoReport
    {
        public const string FrameId = "IRtd";

        public InfoReportToolboxCabinets(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportToolboxCabinets ParseFrameReport(FrameResponse frame)
        { 
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            return new InfoReportToolboxCabinets(frame)
            {
                TotalCabinets = frame.Get(0),
                TotalDrawers = frame.Get(1),
            };
        }

        public short TotalCabinets { get; set; }
        public short TotalDrawers { get; set; }
    }
}
