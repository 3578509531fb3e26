/*
 * Builds the report for a failed compartment latch read. The constructor chain parses cabinet,
 * address and position, and ParseFrameReport then sets ReportCode from field 3, passing Unknown as
 * the fallback argument to GetCharEnum.
 */
using System;

using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartmentLatchState : FailReportCompartment
    {
        public const string FrameId = "FRcs";

        public FailReportCompartmentLatchState(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportCompartmentLatchState ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new FailReportCompartmentLatchState(frame)
            {
                ReportCode = frame.GetCharEnum(3, CompartmentLatchStateFailed.Unknown)
            };
        }

        /// <summary>
        /// The setter is private and is assigned only by the object initializer in
        /// ParseFrameReport, which runs after the constructor.
        /// </summary>
        public CompartmentLatchStateFailed ReportCode { get; private set; }

        public override Exception GetError()
        {
            // ReportCode is not included in the message.
            return new ReportException($"Compartment Position {Row}{Column} latch status failed on read", this);
        }
    }
}
