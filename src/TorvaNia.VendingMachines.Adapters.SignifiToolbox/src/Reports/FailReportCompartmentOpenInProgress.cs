/*
 * Reports a compartment open request that was refused because another compartment is waiting for
 * its drawer to open fully; every field comes from the base constructors.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartmentOpenInProgress : FailReportCompartment
    {
        public const string FrameId = "FRca";

        public FailReportCompartmentOpenInProgress(FrameResponse frame)
            : base(frame)
        {
        }

        public static FailReportCompartmentOpenInProgress ParseFrameReport(FrameResponse frame)
        {
            // There is no separate length check here, because FailReportCompartment's constructor
            // validates both the length and the position.
            return new FailReportCompartmentOpenInProgress(frame);
        }

        public override Exception GetError()
        {
            return new ReportException($"Tried to open a compartment {Row}{Column} when a compartment is waiting for the drawer {CabinetId}:{Address} to be fully opened", this);
        }
    }
}
