/*
 * Adds a compartment location to an address warning. Field 2 is read as a row letter A–H followed
 * by a column number 1–16, so "C7" gives Row 'C' and Column 7.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class WarningReportCompartment : WarningReportAddress
    {
        public WarningReportCompartment(FrameResponse frame) : base(frame)
        {
            // The base constructors have already read fields 0 and 1 at this point.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            string row_column = frame[2];
            if (row_column == null || row_column.Length < 2)
                throw new ReportArgumentException("Invalid compartment location.", frame);
            char row = row_column[0];
            // The letter check is case-sensitive, so "c7" and "I1" are rejected, and so is "A17"
            // because 17 is outside 1–16.
            if (!short.TryParse(row_column.Substring(1), out short column) || row < 'A' || row > 'H' || column < 1 || column > 16)
                throw new ReportArgumentException("Invalid compartment location.", frame);
            Row = row;
            Column = column;
        }

        public char Row { get; }
        public short Column { get; }
    }
}
