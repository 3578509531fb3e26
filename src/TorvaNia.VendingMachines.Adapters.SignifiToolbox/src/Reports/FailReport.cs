/*
 * Routes failure frames by id to specialised report types and supplies the exception text for
 * toolbox-level failures. ParseFrame switches on the id: drawer and compartment ids go to their
 * own static parsers, the five address-only ids share FailReportAddress, and every other id,
 * listed or not, becomes a plain FailReport. GetError on such a plain report maps four toolbox ids
 * to a ReportException and any other id to ReportNotSupportedException, while the subclasses
 * override GetError for their own ids.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReport : ExceptionReport
    {
        public FailReport(FrameResponse frame)
            : base(frame)
        {
        }

        public static Report ParseFrame(FrameResponse frame)
        {
            // Callers must pass a non-null frame, since its Id is read before any other step.
            switch (frame.Id)
            {
                case FailReportDrawerNotInstalled.FrameId:
                    return FailReportDrawerNotInstalled.ParseFrameReport(frame);
                case FailReportDrawerIdOutOfRange.FrameId:
                    return FailReportDrawerIdOutOfRange.ParseFrameReport(frame);
                case FailReportDrawerOpen.FrameId:
                    return FailReportDrawerOpen.ParseFrameReport(frame);
                case FailReportDrawerLatchState.FrameId:
                    return FailReportDrawerLatchState.ParseFrameReport(frame);
                case FailReportCompartmentOpen.FrameId:
                    return FailReportCompartmentOpen.ParseFrameReport(frame);
                case FailReportCompartmentPositionOutOfRange.FrameId:
                    return FailReportCompartmentPositionOutOfRange.ParseFrameReport(frame);
                case FailReportCompartmentPositionNotInstalled.FrameId:
                    return FailReportCompartmentPositionNotInstalled.ParseFrameReport(frame);
                case FailReportCompartmentOpenInProgress.FrameId:
                    return FailReportCompartmentOpenInProgress.ParseFrameReport(frame);
                case FailReportCompartmentLatchState.FrameId:
                    return FailReportCompartmentLatchState.ParseFrameReport(frame);
                case FailReportAddress.FrameRdcId:
                case FailReportAddress.FrameRdkId:
                case FailReportAddress.FrameRdlId:
                case FailReportAddress.FrameRdrId:
                case FailReportAddress.FrameRdwId:
                    // These five ids share one type because they carry the same cabinet and
                    // address fields and differ only in the message GetError builds.
                    return FailReportAddress.ParseKnownAddressFrameReport(frame);
                // These four ids produce the same plain FailReport as the default branch, and they
                // are the ids GetError gives a specific message for.
                case "FRto":
                case "FRt?":
                case "FRtl":
                case "FRtz":
                    return new FailReport(frame);
                default:
                    return new FailReport(frame);
            }
        }

        public override Exception GetError()
        {
            switch (Frame.Id)
            {
                case "FRto":
                    return new ReportException("Toolbox failed write flash memory", this);
                case "FRt?":
                    return new ReportException("Parameter is unknown", this);
                case "FRtl":
                    return new ReportException("The frame length sent by USB is invalid", this);
                case "FRtz":
                    return new ReportException("Communication channel with the toolbox not initialized", this);
                // A plain FailReport with any other id, including a subclass id built directly
                // through this constructor, is reported as not supported.
                default:
                    return new ReportNotSupportedException(Frame.Id + " frame not supported.", this);
            }
        }
    }
}
