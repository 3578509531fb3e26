/*
 * Chooses the display column for a pick location and shortens the message text to fit beside it.
 * The constructor derives a column count from the tray width, then places Column at the item's
 * centre. TrimMessage relies on both values. A null location keeps the defaults: 0 columns, Column
 * 1 and the arrow on.
 */
namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    internal class DisplayColumnCalculator
    {
        public bool ShowArrow { get; set; } = true;
        public int Column { get; set; } = 1;

        private int _columnCount;

        public DisplayColumnCalculator(PickLocation location)
        {
            if (location == null)
            {
                return;
            }
            // Integer division happens first, so TrayWidth 1250 gives 12 * 38 = 456 columns. Any
            // width under 100 gives 0 columns.
            _columnCount = location.TrayWidth / 100 * 38;
            CalculatePosition(location);
        }

        public string TrimMessage(string message)
        {
            message = message.Trim();

            // Sizes the message by the wider side of Column, at 6 per character. Example: 456
            // columns and Column 100 give (456 - 100) / 6 = 59. With a null location the result is
            // 0, so any message is cut down to empty and sent as two spaces.
            var maxLength = (_columnCount / 2 > Column ? _columnCount - Column : Column - 1) / 6;
            if (message.Length > maxLength)
            {
                // Cuts to two characters under the limit, which leaves room for the two spaces
                // added around the text when ShowArrow is set.
                while (message.Length > maxLength - 2)
                {
                    message = message.Substring(0, message.Length - 1);
                    if (message == "")
                    {
                        break;
                    }
                }
            }
            if (ShowArrow)
            {
                message = message.Trim();  // extra trim for empty strings
                message = " " + message + " ";
            }
            return message;
        }

        private void CalculatePosition(PickLocation location)
        {
            // Example: X 300, DimensionX 100 and TrayWidth 1250 give (300 + 50) / 1250 = 0.28.
            // Multiplied by 456 that is 127.68, and truncation gives column 127. The result is
            // then clamped to the range 1 to the column count.
            decimal ratio = ((decimal)location.X + (decimal)location.DimensionX / 2) / location.TrayWidth;
            Column = (int)(ratio * _columnCount);
            if (Column < 1)
            {
                Column = 1;
                return;
            }
            if (Column > _columnCount)
            {
                Column = _columnCount;
            }
        }
    }
}
