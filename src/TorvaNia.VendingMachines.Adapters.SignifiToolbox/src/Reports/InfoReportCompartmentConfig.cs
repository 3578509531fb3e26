/*
 * Parses a compartment layout frame. Fields 0 and 1 give cabinet and address, field 2 a maximum
 * size written as rows, then "x", then columns, field 3 the total compartment count, and each
 * later field one hexadecimal value per row. The A to H properties expose rows 0 to 7 and return 0
 * for any row the frame did not carry.
 */
using System;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportCompartmentConfig : InfoReportAddress
    {
        public const string FrameId = "IRcc";

        private readonly UInt16[] _rows;

        public InfoReportCompartmentConfig(FrameResponse frame, UInt16[] rows)
            : base(frame)
        {
            _rows = rows;
        }

        public static InfoReportCompartmentConfig ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 4);
            // ToSize must run before the second length check, because the length that check
            // requires depends on the row count.
            var size = ToSize(frame[2]);

            // With "10x16" the check runs against 14, which is four header fields plus ten rows.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, size.MaxRows + 4);

            return new InfoReportCompartmentConfig(frame,
                frame.Skip(4).Select(x => Convert.ToUInt16(x, 16)).ToArray())
            {
                MaximumSize = size,
                TotalCompartments = Convert.ToInt16(frame[3]),
            };
        }

        /// <summary>
        /// A definition with no 'x', or with either side not a 16-bit integer, throws
        /// ArgumentException.
        /// </summary>
        private static (short MaxRows, short MaxColumns) ToSize(string definition) // -> 10x16
        {
            int separatorIndex = definition.IndexOf('x');
            if (separatorIndex < 0)
            {
                throw new ArgumentException("Separator in maximum size definition not found.");
            }

            short rows;
            if (!Int16.TryParse(definition.Substring(0, separatorIndex), out rows))
            {
                throw new ArgumentException("Maximum Rows is not a 16 bit number.");
            }

            short cols;
            if (!Int16.TryParse(definition.Substring(separatorIndex + 1), out cols))
            {
                throw new ArgumentException("Maximum Cols is not a 16 bit number.");
            }

            return (rows, cols);
        }

        public (short MaxRows, short MaxColumns) MaximumSize { get; set; }
        public short TotalCompartments { get; set; }

        public UInt16 A => GetRow(0);
        public UInt16 B => GetRow(1);
        public UInt16 C => GetRow(2);
        public UInt16 D => GetRow(3);
        public UInt16 E => GetRow(4);
        public UInt16 F => GetRow(5);
        public UInt16 G => GetRow(6);
        public UInt16 H => GetRow(7);

        private UInt16 GetRow(int row)
        {
            if (_rows.Length <= row)
            {
                return 0;
            }

            return _rows[row];
        }
    }
}
