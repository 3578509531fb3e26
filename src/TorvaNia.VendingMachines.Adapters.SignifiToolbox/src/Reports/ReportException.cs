/*
 * Exceptions that keep the Report that caused them. Their ToString prefixes the frame text, which
 * is empty when Report is null, so logs show the raw response.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class ReportException : InvalidOperationException
    {
        public Report Report { get; }

        public ReportException(string message, Report report) : base(message)
        {
            Report = report;
        }

        public override string ToString()
        {
            return $"Frame: {Report?.Frame}{Environment.NewLine}{base.ToString()}";
        }
    }

    internal class ReportNotSupportedException : NotSupportedException
    {
        public Report Report { get; }

        public ReportNotSupportedException(string message, Report report) : base(message)
        {
            Report = report;
        }

        public override string ToString()
        {
            return $"Frame: {Report?.Frame}{Environment.NewLine}{base.ToString()}";
        }
    }
}
