/*
 * Routes register frames by id: parameter reads from the toolbox and from a drawer get their own
 * parsers, while RRtw, RRdw and any other id produce a plain RegReport holding only the frame.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class RegReport : Report
    {
        public RegReport(FrameResponse frame)
            : base(frame)
        {
        }

        public static Report ParseFrame(FrameResponse frame)
        {
            switch (frame.Id)
            {
                case RegReportToolboxParamRead.FrameId:
                    return RegReportToolboxParamRead.ParseFrameReport(frame);
                case RegReportDrawerParamRead.FrameId:
                    return RegReportDrawerParamRead.ParseFrameReport(frame);
                
                case "RRtw":
                case "RRdw":
                default:
                    return new RegReport(frame);
            }
        }
    }
}
