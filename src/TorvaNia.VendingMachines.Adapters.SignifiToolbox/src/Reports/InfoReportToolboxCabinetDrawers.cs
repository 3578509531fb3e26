/*
 * Parses the drawer layout of one cabinet. Field 0 is the cabinet, field 1 a dimensions code cast
 * to DrawerDimensions, field 2 the maximum supported drawers, field 3 the installed count, and the
 * remaining fields the installed positions.
 */
using System;
using System.Linq;

using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class InfoReportToolboxCabinetDrawers : InfoReportCabinet
    {
        public const string FrameId = "IRtg";

        public InfoReportToolboxCabinetDrawers(FrameResponse frame)
            : base(frame)
        {
        }

        public static InfoReportToolboxCabinetDrawers ParseFrameReport(FrameResponse frame)
        {
            ReportArgumentException.ThrowIfFrameLengthInvalid(frame, 4);
            short size = frame.Get(1);
            short maxDrawers = frame.Get(2);
            short totalDrawers = frame.Get(3);
            // The frame must hold exactly one position per installed drawer, so a total of 3
            // requires a length of 7, and a frame of 6 or 8 fields throws.
            if (frame.Length != totalDrawers + 4)
            {
                throw new ReportArgumentException("Invalid toolbox cabinet drawers info report frame - total drawers does not correspond to actual installed positions.", frame);
            }

            return new InfoReportToolboxCabinetDrawers(frame)
            {
                DrawersDimensions = (DrawerDimensions)size,
                MaximumSupportedDrawers = maxDrawers,
                TotalDrawers = totalDrawers,
                DrawerPositions = frame.Skip(4).Select(x => Convert.ToInt16(x)).ToArray()
            };
        }

        public DrawerDimensions DrawersDimensions { get; set; }
        public short MaximumSupportedDrawers { get; set; }
        public short TotalDrawers { get; set; }
        public short[] DrawerPositions { get; set; }
    }
}
