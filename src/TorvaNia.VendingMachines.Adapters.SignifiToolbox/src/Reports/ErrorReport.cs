/*
 * Turns frames whose id marks a framing fault into report objects, and turns those reports into
 * exceptions on demand. ParseFrame picks ErrorReport for the three framing-fault ids it knows and
 * falls back to the plain ExceptionReport for any other id. A later GetError call therefore yields
 * either a descriptive ReportException or a ReportNotSupportedException.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class ErrorReport : ExceptionReport
    {
        public static Report ParseFrame(FrameResponse frame)
        {
            // A null frame or one of length zero is rejected before its Id is read.
            if (frame == null || frame.Length == 0)
            {
                throw new ReportArgumentException("Invalid frame.", frame);
            }

            switch (frame.Id)
            {
                // Reports
                case "ERsf": // Missing start of frame symbol (required '<')
                    return new ErrorReport(frame);
                case "ERef": // Missing end of frame symbol (requires '>')
                    return new ErrorReport(frame);
                case "ERrc": // Invalid CRC
                    return new ErrorReport(frame);
                default:
                    return new ExceptionReport(frame);
            }
        }

        public ErrorReport(FrameResponse frame)
            : base(frame)
        {
        }

        public override Exception GetError()
        {
            switch (Frame.Id)
            {
                case "ERsf": // Missing start of frame symbol (required '<')
                    return new ReportException("Missing start-of-frame symbol", this);
                case "ERef": // Missing end of frame symbol (requires '>')
                    return new ReportException("Missing end-of-frame symbol", this);
                case "ERrc": // Invalid CRC
                    return new ReportException("Invalid CRC", this);
                // Reached only by an ErrorReport built directly through its public constructor
                // with an id outside the three cases.
                default:
                    return new ReportNotSupportedException(Frame.Id + " frame not supported.", this);
            }
        }
    }
}
