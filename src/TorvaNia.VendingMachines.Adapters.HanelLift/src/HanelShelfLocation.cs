/*
 * Converts a PickLocation into a grid of short cells for the lift: both shelf sides are scaled by
 * one factor so that the longer side spans 99 cells, and the item's position and extent become
 * 1-based cell coordinates clipped to the scaled shelf.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    using System;

    internal class HanelShelfLocation
    {
        public short ShelfWidth { get; set; }

        public short ShelfDepth { get; set; }

        public short X { get; set; }

        public short Y { get; set; }

        public short Width { get; set; }

        public short Depth { get; set; }

        public static HanelShelfLocation From(PickLocation location)
        {
            // One factor serves both axes, so the aspect ratio is kept; with equal sides the depth
            // branch gives the same value.
            double shelfScaleX = 1;
            if (location.ShelfWidth > location.ShelfDepth)
            {
                shelfScaleX = 99.0 / location.ShelfWidth;
            }
            else
            {
                shelfScaleX = 99.0 / location.ShelfDepth;
            }

            var shelfWidth = (short)Math.Floor(location.ShelfWidth * shelfScaleX);
            var shelfDepth = (short)Math.Floor(location.ShelfDepth * shelfScaleX);
            var x = (short)(Math.Round(location.X * shelfScaleX, MidpointRounding.AwayFromZero) + 1);
            var y = (short)(Math.Round(location.Y * shelfScaleX, MidpointRounding.AwayFromZero) + 1);
            // Example: ShelfWidth 396 and ShelfDepth 198 give scale 0.25, so shelfWidth is 99 and
            // shelfDepth 49. X 40 becomes 10 + 1 = 11, and DimensionX 80 ends at 120 × 0.25 = 30,
            // so width is 30 - 11 + 1 = 20 cells. The end is capped at shelfWidth and the width is
            // never below 1.
            var width = (short)Math.Max(Math.Min((short)Math.Round((location.X + location.DimensionX) * shelfScaleX, MidpointRounding.AwayFromZero), shelfWidth) - x + 1, 1);
            var depth = (short)Math.Max(Math.Min((short)Math.Round((location.Y + location.DimensionY) * shelfScaleX, MidpointRounding.AwayFromZero), shelfDepth) - y + 1, 1);

            return new HanelShelfLocation
                       {
                           ShelfWidth = shelfWidth, 
                           ShelfDepth = shelfDepth,
                           X = x,
                           Y = y,
                           Width = width,
                           Depth = depth
                       };
        }
    }
}
