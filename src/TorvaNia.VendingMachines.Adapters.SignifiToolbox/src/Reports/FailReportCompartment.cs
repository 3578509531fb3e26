/*
 * Adds a compartment position, read from field 2, to a drawer failure report.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportCompartment : FailReportAddress
    {
        public FailReportCompartment(FrameResponse frame)
            : base(frame)
        {
            // The base constructors have already read fields 0 and 1 by the time this check runs.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            var position = frame[2];
            if (position == null || position.Length < 2)
            {
                throw new ReportArgumentException($"Invalid compartment location.", frame);
            }

            char row = position[0];
            short column;
            // "C12" gives row C and column 12, while "I3", "A0", "A17" and any position whose tail
            // is not a whole number throw ReportArgumentException.
            if (!short.TryParse(position.Substring(1), out column) || row < 'A' || row > 'H' || column < 1 || column > 16)
            {
                throw new ReportArgumentException($"Invalid compartment location.", frame);
            }

            Row = row;
            Column = column;
        }

        public char Row { get; }
        public short Column { get; }
    }
}
