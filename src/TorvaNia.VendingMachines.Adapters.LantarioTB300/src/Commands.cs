/*
 * Holds the command names that CommandBuilder writes into the Command field of each message. The
 * values are sent as they are, so each must match the name the machine expects. Where a constant's
 * name and value differ, as with SHOPPINGCART, the value is what goes on the wire.
 */
using System.Net.Sockets;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    internal partial class Commands
    {
        public const string HALO = "HALO";
        public const string ACDFINDPOSITION = "ACDFINDPOSITION";
        public const string ACDFINDGROUP = "ACDFINDGROUP";
        public const string BY = "BY";
        public const string DISPENSING = "DISPENSING";
        public const string DOOR = "DOOR";
        public const string ISSUE = "ISSUE";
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
        public const string LAYOUT = "LAYOUT";
    }
}
