/*
 * Reports a drawer's latch state. It checks the length against 3, then reads cabinet and address
 * through the base constructors and State from field 2, with Unknown as GetCharEnum's fallback
 * argument.
 */
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportDrawerLatchState : InfoReportAddress
    {
        public const string FrameId = "IRds";

        public InfoReportDrawerLatchState(FrameResponse frame) : base(frame)
        {
        }

        public static InfoReportDrawerLatchState ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new InfoReportDrawerLatchState(frame)
            {
                State = frame.GetCharEnum(2, DrawerLatchState.Unknown)
            };
        }

        public DrawerLatchState State { get; set; }
    }
}
