/*
 * Position with width and height; the class is left unsealed so that PositionInfo can extend it.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public class Locker
    {
        public int Position { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public override string ToString()
        {
            return $"Locker: {Position} ({Width}x{Height})";
        }
    }
}
