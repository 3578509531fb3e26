/*
 * Stored amount returned against one pick, linked by PickId and a Pick navigation, with a device
 * id; Pick lists these under ReturnedQuantities.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ReturnedQuantity : Entity
    {
        public int Quantity { get; set; }

        public string PickId { get; set; }

        public virtual Pick Pick { get; set; }

        public string DeviceId { get; set; }

        public override string ToString()
        {
            return $"ReturnedQuantity(PickId={PickId}, Quantity={Quantity})";
        }
    }
}
