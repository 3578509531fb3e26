/*
 * Reports the toolbox identifier by parsing Data0 as hexadecimal into UID.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportToolboxId : InfoReport
    {
        public const string FrameId = "IRti";

        public InfoReportToolboxId(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportToolboxId ParseFrameReport(FrameResponse frame)
        {
            return new InfoReportToolboxId(frame)
            {
                UID = Convert.ToUInt32(frame.Data0, 16)
            };
        }

        public uint UID { get; set; }
    }
}
