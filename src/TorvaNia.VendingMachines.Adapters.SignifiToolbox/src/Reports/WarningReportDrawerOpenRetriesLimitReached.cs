/*
 * Handles the "WRdO" warning. Field 2 holds the retries limit, stored widened from short to int.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportDrawerOpenRetriesLimitReached : WarningReportAddress
    {
        public const string FrameId = "WRdO";

        public WarningReportDrawerOpenRetriesLimitReached(FrameResponse frame) : base(frame)
        {
            RetriesLimit = frame.Get(2);
        }

        public static WarningReportDrawerOpenRetriesLimitReached ParseFrameReport(FrameResponse frame)
        {
            // Checks the length before construction so that Get(2) is in range; calling the
            // constructor directly skips this check.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new WarningReportDrawerOpenRetriesLimitReached(frame);
        }

        public int RetriesLimit { get; }

        public override Exception GetWarning() => new ReportException(
            $"Drawer {CabinetId}:{Address} failed to open and reached the retries limit. Retries limit: {RetriesLimit}", this);
    }
}
