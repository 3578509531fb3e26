/*
 * Pairs an entity id with that entity's image bytes.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Overviews
{
    public sealed class EntityImageData
    {
        public string EntityId { get; set; }

        public byte[] ImageData { get; set; }
    }
}
