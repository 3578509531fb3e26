/*
 * Parses a colon-separated location string into a PickLocation, turning the raw position and size
 * values into millimeters with optional offsets and scale factors. Parse checks each segment in
 * order and throws a plain Exception naming the first bad field. The result carries the item and
 * quantity unchanged, plus the scaled box and its midpoint, which HanelShelfLocation.From can map
 * onto the lift's cell grid.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    using System;

    using Eldatix.TorvaNia.VendingMachines;

    /// <summary>
    /// Calculates x, y, xMid and yMid fields.
    /// </summary>
    public class PickLocation
    {
        public short LiftNo { get; set; }
        
        public short AccessPointNo { get; set; }

        public short Shelf { get; set; }

        public int ShelfWidth { get; set; }

        public int ShelfDepth { get; set; }

        public string Item { get; set; }

        public int Quantity { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int XMid { get; set; }

        public int YMid { get; set; }

        public int DimensionX { get; set; }

        public int DimensionY { get; set; }

        public static PickLocation Parse(string location, string item, int quantity)
        {
            // The segments are lift-shelf, access point, shelfwidth-shelfdepth, x-y and dimx-dimy,
            // optionally followed by offsetx-offsety and scalex-scaley. RemoveEmptyEntries drops
            // empty segments, so a doubled colon shifts the later segments instead of leaving a
            // gap.
            string[] parts = location?.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            // A null location gives null parts and lands here too, so null input and too-short
            // input share one error.
            if (parts == null || parts.Length < 5)
            {
                throw new Exception("HanelLift: parsing error - invalid location '" + location + "'");
            }

            // The first segment must hold lift and shelf joined by '-', and both numbers must fit
            // a short.
            string[] locationParts = parts[0].Split('-');
            short liftNo;
            if (!short.TryParse(locationParts[0], out liftNo))
            {
                throw new Exception("HanelLift: parsing error - liftNo has to be number '" + location + "'");
            }

            short shelfNo;
            if (!short.TryParse(locationParts[1], out shelfNo))
            {
                throw new Exception("HanelLift: parsing error - shelfNo has to be number '" + location + "'");
            }

            short accessPointNo;
            if (!short.TryParse(parts[1], out accessPointNo))
            {
                throw new Exception("HanelLift: parsing error - accessPointNo has to be number '" + location + "'");
            }

            string[] shelfParts = parts[2].Split('-');
            int shelfWidth;
            if (!int.TryParse(shelfParts[0], out shelfWidth))
            {
                throw new Exception("HanelLift: parsing error - shelf width has to be number '" + location + "'");
            }

            int shelfDepth;
            if (!int.TryParse(shelfParts[1], out shelfDepth))
            {
                throw new Exception("HanelLift: parsing error - shelf depth has to be number '" + location + "'");
            }

            string[] positionParts = parts[3].Split('-');
            if (positionParts.Length != 2)
            {
                throw new Exception("HanelLift: parsing error - invalid positions '" + location + "'");
            }

            int xPosition;
            if (!int.TryParse(positionParts[0], out xPosition))
            {
                throw new Exception("HanelLift: parsing error - X position has to be number '" + location + "'");
            }

            int yPosition;
            if (!int.TryParse(positionParts[1], out yPosition))
            {
                throw new Exception("HanelLift: parsing error - Y position has to be number '" + location + "'");
            }

            string[] dimensionParts = parts[4].Split('-');
            if (dimensionParts.Length != 2)
            {
                throw new Exception("HanelLift: parsing error - invalid dimensions '" + location + "'");
            }
            
            int xDimension;
            if (!int.TryParse(dimensionParts[0], out xDimension))
            {
                throw new Exception("HanelLift: parsing error - X dimension has to be number '" + location + "'");
            }
            
            int yDimension;
            if (!int.TryParse(dimensionParts[1], out yDimension))
            {
                throw new Exception("HanelLift: parsing error - Y dimension has to be number '" + location + "'");
            }

            // Optional
            int xOffset = 0;
            // These defaults leave positions and sizes unchanged when segments six and seven are
            // absent.
            int yOffset = 0;
            double xScale = 1.0;
            double yScale = 1.0;

            if (parts.Length > 5)
            {
                var xyOffsetParts = parts[5].Split('-');
                if (!int.TryParse(xyOffsetParts[0], out xOffset))
                {
                    throw new Exception("HanelLift: parsing error - offset X has to be number '" + location + "'");
                }

                if (!int.TryParse(xyOffsetParts[1], out yOffset))
                {
                    throw new Exception("HanelLift: parsing error - offset Y has to be number '" + location + "'");
                }
            }

            if (parts.Length > 6)
            {
                var xyScaleParts = parts[6].Split('-');
                // double.TryParse uses the current culture, so the decimal separator accepted for
                // a scale depends on the machine's settings.
                if (!double.TryParse(xyScaleParts[0], out xScale))
                {
                    throw new Exception("HanelLift: parsing error - scale X has to be number '" + location + "'");
                }

                if (!double.TryParse(xyScaleParts[1], out yScale))
                {
                    throw new Exception("HanelLift: parsing error - scale Y has to be number '" + location + "'");
                }
            }

            // Convert to millimeters
            xDimension = LocationScaling.Round(xDimension * xScale);
            // Sizes are scaled, and X is scaled and then shifted by the offset; every result is
            // rounded through LocationScaling.Round.
            yDimension = LocationScaling.Round(yDimension * yScale);
            xPosition = xOffset + LocationScaling.Round(xPosition * xScale);
            // Y is scaled as its distance from the shelf's far edge (shelfDepth - Y), so the scale
            // pivots about that edge, and the Y offset is then subtracted from the same edge.
            int yPositionWithOffsetAndScale = LocationScaling.Round((shelfDepth - yPosition) * yScale);
            yPosition = shelfDepth - yOffset - yPositionWithOffsetAndScale;
            // The result's Y is the parsed Y less the scaled Y dimension. Example:
            // '1-5:2:2000-800:100-200:300-150' gives X 100, Y 200 - 150 = 50, XMid 250 and YMid
            // 125. Adding ':0-0:1-0.5' makes Y 800 - round(600 × 0.5) = 500 with a dimension of
            // 75, so Y = 425.
            int y = yPosition - yDimension;

            // XMid and YMid use integer division, so an odd dimension drops the half: 151 / 2 =
            // 75.
            return new PickLocation
                       {
                           LiftNo = liftNo,
                           AccessPointNo = accessPointNo,
                           Shelf = shelfNo,
                           ShelfWidth = shelfWidth,
                           ShelfDepth = shelfDepth,
                           Item = item,
                           Quantity = quantity,
                           X = xPosition,
                           Y = y,
                           XMid = xPosition + xDimension / 2,
                           YMid = y + yDimension / 2,
                           DimensionX = xDimension,
                           DimensionY = yDimension
                       };
        }
    }
}
