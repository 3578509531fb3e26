/*
 * Base for reports that can become exceptions; unless a subclass overrides GetError, the frame id
 * is reported as unsupported.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class ExceptionReport : Report
    {
        public ExceptionReport(FrameResponse frame) : base(frame)
        {
        }

        public virtual Exception GetError()
        {
            return new ReportNotSupportedException(Frame.Id + " frame not supported.", this);
        }
    }
}
