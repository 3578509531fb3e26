/*
 * Parses a drawer parameter read. Fields 0 and 1 give cabinet and address through the base
 * constructors, field 2 gives the parameter id, and fields 3 to 9 give up to seven values.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class RegReportDrawerParamRead : RegReportAddress
    {
        public const string FrameId = "RRdr";

        public static RegReportDrawerParamRead ParseFrameReport(FrameResponse frame)
        {
            // The length is checked against 3, which covers the parameter id, and every value
            // after it is optional.
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 3);
            return new RegReportDrawerParamRead(frame);
        }

        public short ParameterId { get; }

        public string Value1 { get; }
        public string Value2 { get; }
        public string Value3 { get; }
        public string Value4 { get; }
        public string Value5 { get; }
        public string Value6 { get; }
        public string Value7 { get; }

        public RegReportDrawerParamRead(FrameResponse frame)
            : base(frame)
        {
            ParameterId = frame.Get(2);
            // Each value is set only when the frame reaches its index. With a length of 5, Value1
            // and Value2 are filled and Value3 to Value7 stay null, and fields beyond index 9 are
            // ignored.
            if (frame.Length > 3)
            {
                Value1 = frame[3];
            }
            if (frame.Length > 4)
            {
                Value2 = frame[4];
            }
            if (frame.Length > 5)
            {
                Value3 = frame[5];
            }
            if (frame.Length > 6)
            {
                Value4 = frame[6];
            }
            if (frame.Length > 7)
            {
                Value5 = frame[7];
            }
            if (frame.Length > 8)
            {
                Value6 = frame[8];
            }
            if (frame.Length > 9)
            {
                Value7 = frame[9];
            }
        }
    }
}
