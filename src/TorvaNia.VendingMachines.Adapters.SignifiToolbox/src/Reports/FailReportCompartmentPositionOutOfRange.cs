/*
 * Reports a compartment position that the toolbox judged incorrect or out of range. The base
 * constructors parse the position, so a position outside A1 to H16 throws ReportArgumentException
 * before any report exists.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartmentPositionOutOfRange : FailReportCompartment
    {
        public const string FrameId = "FRc?";

        public FailReportCompartmentPositionOutOfRange(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportCompartmentPositionOutOfRange ParseFrameReport(FrameResponse frame)
        {
            return new FailReportCompartmentPositionOutOfRange(frame);
        }

        public override Exception GetError()
        {
            return new ReportException($"Compartment Position {Row}{Column} is incorrect or out of range", this);
        }
    }
}
