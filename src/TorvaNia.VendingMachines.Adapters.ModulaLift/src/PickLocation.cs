/*
 * Parses a colon-separated location string into tray coordinates for the lift pointer. The string
 * names the bay and tray, the tray size, the item position and its dimensions, and optionally an
 * offset and a scale. The Y axis is counted from the opposite tray edge, then offset and scale are
 * applied, and the item's centre is derived for the laser.
 */
using System;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    public class PickLocation
    {
        public int BayNo { get; set; }
        public int TrayNo { get; set; }
        public int TrayWidth { get; set; }
        public string Item { get; set; }
        public int Quantity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int XMid { get; set; }
        public int YMid { get; set; }

        public int DimensionX { get; set; }
        public int DimensionY { get; set; }

        /// <summary>
        /// Format is "bay-tray:width-depth:x-y:dimX-dimY", optionally followed by ":offX-offY" and
        /// ":scaleX-scaleY". A null string or fewer than four parts throws.
        /// </summary>
        public static PickLocation Parse(string location, string item, int quantity)
        {
            var items = location?.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (items == null || items.Length < 4)
                throw new Exception("Modula: parsing error - invalid location '" + location + "'");

            var trayNumbers = items[0].Split('-');
            if (!Int32.TryParse(trayNumbers[0], out int bayNo))
                throw new Exception("Modula: parsing error - bayNo has to be number '" + location + "'");
            if (!Int32.TryParse(trayNumbers[1], out int trayNo))
                throw new Exception("Modula: parsing error - trayNo has to be number '" + location + "'");

            var clothesWidth = items[1].Split('-');
            if (!Int32.TryParse(clothesWidth[0], out int trayWidth))
                throw new Exception("Modula: parsing error - tray width has to be number '" + location + "'");
            if (!Int32.TryParse(clothesWidth[1], out int trayDepth))
                throw new Exception("Modula: parsing error - tray depth has to be number '" + location + "'");

            // Position and dimension parts must have exactly two numbers; the tray and size parts
            // are not length-checked.
            var posItems = items[2].Split('-');
            if (posItems.Length != 2)
                throw new Exception("Modula: parsing error - invalid positions '" + location + "'");
            if (!Int32.TryParse(posItems[0], out int x))
                throw new Exception("Modula: parsing error - X position has to be number '" + location + "'");
            if (!Int32.TryParse(posItems[1], out int xTray))
                throw new Exception("Modula: parsing error - Y position has to be number '" + location + "'");

            var dimItems = items[3].Split('-');
            if (dimItems.Length != 2)
                throw new Exception("Modula: parsing error - invalid dimensions '" + location + "'");
            if (!Int32.TryParse(dimItems[0], out int dimX))
                throw new Exception("Modula: parsing error - X dimension has to be number '" + location + "'");
            if (!Int32.TryParse(dimItems[1], out int dimY))
                throw new Exception("Modula: parsing error - Y dimension has to be number '" + location + "'");

            // Without the optional parts, the offset is 0 and the scale is 1, so positions are
            // used as given.
            int offsetX = 0;
            int offsetY = 0;
            double scaleX = 1;
            double scaleY = 1;

            if (items.Length > 4)
            {

                var offsetItems = items[4].Split('-');
                if (!Int32.TryParse(offsetItems[0], out offsetX))
                    throw new Exception("Modula: parsing error - offset X has to be number '" + location + "'");
                if (!Int32.TryParse(offsetItems[1], out offsetY))
                    throw new Exception("Modula: parsing error - offset Y has to be number '" + location + "'");
            }

            if (items.Length > 5)
            {
                var scaleItems = items[5].Split('-');
                // Scale factors are parsed with Double.TryParse and the current culture's number
                // format.
                if (!Double.TryParse(scaleItems[0], out scaleX))
                    throw new Exception("Modula: parsing error - scale X has to be number '" + location + "'");
                if (!Double.TryParse(scaleItems[1], out scaleY))
                    throw new Exception("Modula: parsing error - scale Y has to be number '" + location + "'");
            }

            // Y is flipped against the tray depth. For example, "1-5:800-600:100-200:40-60" gives
            // trayY 600-200=400, and x stays 100.
            var trayY = trayDepth - xTray;
            // With offset 10-20 and scale 2-2, the same string gives x 10+200=210 and trayY
            // 20+800=820.
            x = offsetX + LocationScaling.Round(x * scaleX);
            trayY = offsetY + LocationScaling.Round(trayY * scaleY);
            // The midpoints add half the scaled dimension to the already scaled corner. The
            // unscaled example gives XMid 100+20=120 and YMid 400+30=430. With scale 2, XMid is
            // 210+40=250.
            return new PickLocation
            {
                BayNo = bayNo,
                TrayNo = trayNo,
                TrayWidth = trayWidth,
                Item = item,
                Quantity = quantity,
                X = x,
                Y = trayY,
                XMid = LocationScaling.Round(x + dimX * scaleX / 2),
                YMid = LocationScaling.Round(trayY + dimY * scaleY / 2),
                DimensionX = LocationScaling.Round(dimX * scaleX),
                DimensionY = LocationScaling.Round(dimY * scaleY),
            };
        }
    }
}
