/*
 * Holds the command names that ASK200CommandBuilder places in the #CMD# slot. SHOPPINGCART is the
 * only constant whose text differs from its name, adding an underscore, and it is the only one
 * sent through the cart template.
 */
namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class ASKCommands
    {
        public const string HALO = "HALO";
        public const string ACDFINDPOSITION = "ACDFINDPOSITION";
        public const string ACDFINDGROUP = "ACDFINDGROUP";
        public const string BY = "BY";
        public const string DISPENSING = "DISPENSING";
        public const string DOOR = "DOOR";
        public const string EISSUE = "EISSUE";
        public const string EJECT = "EJECT";
        public const string FIND = "FIND";
        public const string SHOW = "SHOW";
        public const string PHOTO = "PHOTO";
        public const string OUTPUT = "OUTPUT";
        public const string KILL = "KILL";
        public const string INIT = "INIT";
        public const string HOME = "HOME";
        public const string STATE = "STATE";

        public const string SHOPPINGCART = "SHOPPING_CART";
        public const string SHOPPING_CART_INFO = "SHOPPING_CART_INFO";
    }
}
