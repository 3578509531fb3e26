/*
 * Represents failure frames that name a drawer by cabinet and address, with fields 0 and 1 read
 * into CabinetId and Address by the constructor chain. ParseKnownAddressFrameReport checks the
 * length against 2 and builds the report. GetError turns each of the five listed ids into a
 * message of the form "Drawer cabinet:address ...", so FRdr with cabinet 1 and address 4 gives
 * "Drawer 1:4 - read parameter failed".
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class FailReportAddress : FailReportCabinet, IAddressReport
    {
        public const string FrameRdcId = "FRdc";
        public const string FrameRdkId = "FRdk";
        public const string FrameRdlId = "FRdl";
        public const string FrameRdrId = "FRdr";
        public const string FrameRdwId = "FRdw";

        public FailReportAddress(FrameResponse frame)
            : base(frame)
        {
            // Runs after the FailReportCabinet constructor has already read field 0.
            Address = frame.Get(1);
        }

        public static FailReportAddress ParseKnownAddressFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 2);
            return new FailReportAddress(frame);
        }

        public short Address { get; }

        public override Exception GetError()
        {
            switch (Frame.Id)
            {
                case FrameRdcId:
                    return new ReportException($"Drawer {CabinetId}:{Address} layout has been modified by any reason", this);
                case FrameRdkId:
                    return new ReportException($"The frame received from drawer {CabinetId}:{Address} is unknown", this);
                case FrameRdlId:
                    return new ReportException($"The drawer {CabinetId}:{Address} length is invalid for this kind of frame", this);
                case FrameRdrId:
                    return new ReportException($"Drawer {CabinetId}:{Address} - read parameter failed", this);
                case FrameRdwId:
                    return new ReportException($"Drawer {CabinetId}:{Address} - write parameter failed", this);
                // An id outside the five constants, on a report built directly or by a subclass
                // without its own GetError, is reported as not supported.
                default:
                    return new ReportNotSupportedException(Frame.Id + " frame not supported.", this);
            }
        }
    }
}
