/*
 * Routes information frames by id to their typed parsers, and is itself the result for any id that
 * has no parser. The IRto, IRd@ and IRd! cases are listed but share the default branch, so they
 * carry only the raw frame. Unlike the failure reports, these types are not ExceptionReports and
 * have no GetError.
 */
namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReport : Report
    {
        public InfoReport(FrameResponse frame)
            : base(frame)
        {
        }

        public static Report ParseFrame(FrameResponse frame)
        {
            // The frame is dereferenced here without a null check, so callers must pass one.
            switch (frame.Id)
            {
                // Reports
                case "IRti":
                    return InfoReportToolboxId.ParseFrameReport(frame);
                case "IRtd":
                    return InfoReportToolboxCabinets.ParseFrameReport(frame);
                case "IRtg":
                    return InfoReportToolboxCabinetDrawers.ParseFrameReport(frame);
                case "IRdi":
                    return InfoReportDrawerId.ParseFrameReport(frame);
                case "IRds":
                    return InfoReportDrawerLatchState.ParseFrameReport(frame);
                case "IRd?":
                    return InfoReportDrawerIdChanged.ParseFrameReport(frame);
                case "IRcc":
                    return InfoReportCompartmentConfig.ParseFrameReport(frame);
                case "IRcs":
                    return InfoReportCompartmentLatchState.ParseFrameReport(frame);
                case "IRcw":
                    return InfoReportCompartmentWaitDrawerFullyOpen.ParseFrameReport(frame);

                case "IRto":
                case "IRd@":
                case "IRd!":
                default:
                    return new InfoReport(frame);
            }
        }
    }
}
