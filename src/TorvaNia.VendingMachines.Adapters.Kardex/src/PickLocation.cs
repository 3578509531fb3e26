using System;

namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    /// <summary>
    /// A location parsed from "openingAddress:tray", optionally followed by ":mPos-mPos2" and then
    /// ":lightX-lightY" (further numbers of that field are ignored).
    /// </summary>
    public class PickLocation
    {
        public string OpeningAddress { get; set; }
        public int TrayNo { get; set; }
        public string Item { get; set; }
        public int Quantity { get; set; }
        public int MPosition { get; set; }
        public int MPosition2 { get; set; }
        public LaserLightPosition LightPosition { get; set; }

        public static PickLocation Parse(string location, string item, int quantity)
        {
            var items = location?.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (items == null || items.Length < 2)
                throw new Exception("Kardex: parsing error - invalid location '" + location + "'");

            if (!Int32.TryParse(items[1], out int trayNo))
                throw new Exception("Kardex: parsing error - trayNo has to be number '" + location + "'");

            int mPos = 0, mPos2 = 0, lightX = 0, lightY = 0;
            if (items.Length > 2)
            {
                var mPositions = items[2].Split('-');
                if (mPositions.Length != 2 || !Int32.TryParse(mPositions[0], out mPos) || !Int32.TryParse(mPositions[1], out mPos2))
                    throw new Exception("Kardex: parsing error - invalid positions '" + location + "'");
            }

            if (items.Length > 3)
            {
                var light = items[3].Split('-');
                if (light.Length < 2 || !Int32.TryParse(light[0], out lightX) || !Int32.TryParse(light[1], out lightY))
                    throw new Exception("Kardex: parsing error - invalid light position '" + location + "'");
            }

            return new PickLocation
            {
                OpeningAddress = items[0],
                TrayNo = trayNo,
                Item = item,
                Quantity = quantity,
                MPosition = mPos,
                MPosition2 = mPos2,
                LightPosition = new LaserLightPosition { LightX = lightX, LightY = lightY }
            };
        }
    }
}
