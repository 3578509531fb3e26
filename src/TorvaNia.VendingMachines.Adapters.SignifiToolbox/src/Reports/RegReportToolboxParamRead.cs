/*
 * Parses a toolbox parameter read, which has no cabinet or address. Field 0 is the parameter id
 * and fields 1 to 9 hold up to nine values.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class RegReportToolboxParamRead : RegReport
    {
        public const string FrameId = "RRtr";

        public static RegReportToolboxParamRead ParseFrameReport(FrameResponse frame)
        {
            // The constructor reads fields 0 and 1 unconditionally, so the length is checked
            // against 2 first.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            return new RegReportToolboxParamRead(frame);
        }

        public short ParameterId { get; }

        public string Value1 { get; }
        public string Value2 { get; }
        public string Value3 { get; }
        public string Value4 { get; }
        public string Value5 { get; }
        public string Value6 { get; }
        public string Value7 { get; }
        public string Value8 { get; }
        public string Value9 { get; }

        public RegReportToolboxParamRead(FrameResponse frame)
            : base(frame)
        {
            ParameterId = frame.Get(0);
            Value1 = frame[1];
            // The optional values follow the frame length. With a length of 4, Value1 to Value3
            // are set and Value4 to Value9 stay null, and anything past index 9 is dropped.
            if (frame.Length > 2)
            {
                Value2 = frame[2];
            }
            if (frame.Length > 3)
            {
                Value3 = frame[3];
            }
            if (frame.Length > 4)
            {
                Value4 = frame[4];
            }
            if (frame.Length > 5)
            {
                Value5 = frame[5];
            }
            if (frame.Length > 6)
            {
                Value6 = frame[6];
            }
            if (frame.Length > 7)
            {
                Value7 = frame[7];
            }
            if (frame.Length > 8)
            {
                Value8 = frame[8];
            }
            if (frame.Length > 9)
            {
                Value9 = frame[9];
            }
        }
    }
}
