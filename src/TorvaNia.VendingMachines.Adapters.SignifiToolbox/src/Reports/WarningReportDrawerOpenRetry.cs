/*
 * Handles the "WRdo" warning. Field 2 holds the retry count, parsed as a short and stored as an
 * int.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportDrawerOpenRetry : WarningReportAddress
    {
        public const string FrameId = "WRdo";

        public WarningReportDrawerOpenRetry(FrameResponse frame) : base(frame)
        {
            Retry = frame.Get(2);
        }

        public static WarningReportDrawerOpenRetry ParseFrameReport(FrameResponse frame)
        {
            // Ensures that field 2 exists before the constructor reads it.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new WarningReportDrawerOpenRetry(frame);
        }

        public int Retry { get; }

        public override Exception GetWarning() => new ReportException(
            $"Drawer {CabinetId}:{Address} failed to open the latch. Retries: {Retry}", this);
    }
}
