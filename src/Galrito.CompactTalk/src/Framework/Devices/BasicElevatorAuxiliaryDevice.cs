/*
 * Abstract base for accessory devices that are mounted on an elevator and talk through their own
 * protocol driver. Subclasses supply the action handling and a Startup and Shutdown pair. The
 * owner, id and opening number come from the accessory base.
 */
using System.ComponentModel;

using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Drivers;

namespace Galrito.CompactTalk.Framework.Devices
{
    public abstract class BasicElevatorAuxiliaryDevice : BasicAccessoryDevice
    {
        #region DefaultProperties

        // Get/set the elevator device that mounts this auxiliary device
        [Browsable(false)]
        public BasicElevatorDevice ElevatorDevice { get; set; }

        // Get/set the protocol driver that drives this auxiliary service
        [Browsable(false)]
        public BasicDriver ProtocolDriver { get; set; }

        #endregion

        public BasicElevatorAuxiliaryDevice(BasicService owner, string id, int opening)
            : base(owner, id, opening)
        {
        }

        public abstract override void DoAction(PickOrder order, string action);
        public abstract bool Startup();
        public abstract void Shutdown();
    }
}
