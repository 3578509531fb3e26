/*
 * Reports a compartment's latch state. The base constructors read cabinet, address and the
 * position in field 2. After checking the length against 4, ParseFrameReport reads State from
 * field 3 with Unknown as the fallback argument.
 */
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportCompartmentLatchState : InfoReportCompartment
    {
        public const string FrameId = "IRcs";

        public InfoReportCompartmentLatchState(FrameResponse frame) : base(frame)
        {
        }

        public static InfoReportCompartmentLatchState ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 4);
            return new InfoReportCompartmentLatchState(frame)
            {
                State = frame.GetCharEnum(3, CompartmentLatchState.Unknown)
            };
        }

        public CompartmentLatchState State { get; set; }
    }
}
