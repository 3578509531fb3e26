/*
 * Builds the report for a compartment latch that failed to open. Cabinet, address and position
 * come from the base constructors, and the failure reason comes from field 3, with
 * TooldboxToUIBufferOverflow passed as the fallback argument to GetCharEnum.
 */
using System;

using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartmentOpen : FailReportCompartment
    {
        public const string FrameId = "FRco";

        public FailReportCompartmentOpen(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportCompartmentOpen ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new FailReportCompartmentOpen(frame)
            {
                ReportCode = frame.GetCharEnum(3, CompartmentOpenFailed.TooldboxToUIBufferOverflow)
            };
        }

        public CompartmentOpenFailed ReportCode { get; private set; }

        public override Exception GetError()
        {
            // The message names only the row and column, and leaves out the reason held in
            // ReportCode.
            return new ReportException($"Compartment {Row}{Column} latch failed to open", this);
        }
    }
}
