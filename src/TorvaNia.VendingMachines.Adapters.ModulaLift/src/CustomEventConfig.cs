/*
 * Pairs an EventParams with a custom vending message type and a last token. Get wraps only the
 * event and leaves MessageType at its default. GetForDialog also stores the token and sets the
 * PointerOnReceptacleNotDetectiing type.
 */
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    internal class CustomEventConfig
    {
        public EventParams Event { get; set; }
        public CustomVendingMessageType MessageType { get; set; }
        public string LastToken { get; set; }

        public static CustomEventConfig Get(EventParams @event)
        {
            var result = new CustomEventConfig
            {
                Event = @event
            };
            return result;
        }

        public static CustomEventConfig GetForDialog(EventParams @event, string token)
        {
            var result = new CustomEventConfig
            {
                Event = @event,
                LastToken = token,
                MessageType = CustomVendingMessageType.PointerOnReceptacleNotDetectiing
            };
            return result;
        }
    }
}
