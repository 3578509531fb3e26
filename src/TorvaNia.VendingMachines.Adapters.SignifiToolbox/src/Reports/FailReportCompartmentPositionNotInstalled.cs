/*
 * Reports that the compartment position in field 2 is not installed, leaving the parsing of
 * cabinet, address and position to the base constructors.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartmentPositionNotInstalled : FailReportCompartment
    {
        public const string FrameId = "FRcp";

        public FailReportCompartmentPositionNotInstalled(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportCompartmentPositionNotInstalled ParseFrameReport(FrameResponse frame)
        {
            // All validation happens in the FailReportCompartment constructor.
            return new FailReportCompartmentPositionNotInstalled(frame);
        }

        public override Exception GetError()
        {
            return new ReportException($"Compartment Position {Row}{Column} is not installed", this);
        }
    }
}
