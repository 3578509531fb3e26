/*
 * Describes one overview column: its name, whether it is shown, and its position.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Overviews
{
    public class ColumnInfo
    {
        public string Name { get; set; }

        public bool IsVisible { get; set; }

        public int Position { get; set; }
    }
}
