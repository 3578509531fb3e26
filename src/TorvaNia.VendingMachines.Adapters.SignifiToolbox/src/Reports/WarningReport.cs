/*
 * Parses warning ("WR") frames. ParseFrame picks a subclass by the exact four-character Id, and
 * unknown Ids, including "WRty", fall back to a plain WarningReport. Base constructors run first,
 * so WarningReportCabinet reads CabinetId from field 0 before WarningReportAddress reads Address
 * from field 1. Subclasses override Suppress and GetWarning to control how ThrowOnWarnings treats
 * them.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReport : Report
    {
        public WarningReport(FrameResponse frame) : base(frame)
        {
        }

        public static Report ParseFrame(FrameResponse frame)
        {
            Report report;
            switch (frame.Id)
            {
                case WarningReportDrawerOpened.FrameId:
                    report = WarningReportDrawerOpened.ParseFrameReport(frame);
                    break;
                case WarningReportDrawerOpenRetry.FrameId:
                    report = WarningReportDrawerOpenRetry.ParseFrameReport(frame);
                    break;
                case WarningReportDrawerOpenRetriesLimitReached.FrameId:
                    report = WarningReportDrawerOpenRetriesLimitReached.ParseFrameReport(frame);
                    break;
                case WarningReportCompartmentOpened.FrameId:
                    report = WarningReportCompartmentOpened.ParseFrameReport(frame);
                    break;
                case WarningReportCompartmentOpenDrawerClosed.FrameId:
                    report = WarningReportCompartmentOpenDrawerClosed.ParseFrameReport(frame);
                    break;
                case "WRty":
                default:
                    report = new WarningReport(frame);
                    break;
            }
            return report;
        }

        /// <summary>
        /// When true, ThrowOnWarnings skips the report unless throwSuppressed is set.
        /// </summary>
        public virtual bool Suppress => false;

        /// <summary>
        /// Builds a new exception on every call rather than caching one.
        /// </summary>
        public virtual Exception GetWarning() => new ReportException("Unspecified warning.", this);
    }

    internal class WarningReportAddress : WarningReportCabinet, IAddressReport
    {
        public WarningReportAddress(FrameResponse frame) : base(frame)
        {
            Address = frame.Get(1);
        }

        public short Address { get; }
    }

    internal class WarningReportCabinet : WarningReport, ICabinetReport
    {
        public WarningReportCabinet(FrameResponse frame) : base(frame)
        {
            // Comes from the digits after the Id in field 0, for example 12 from "WRds12".
            CabinetId = frame.Get(0);
        }

        public short CabinetId { get; }
    }
}
