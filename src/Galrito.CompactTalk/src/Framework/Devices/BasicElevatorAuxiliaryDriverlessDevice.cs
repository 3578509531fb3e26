/*
 * Abstract base for elevator auxiliary devices that keep an elevator reference but no protocol
 * driver property. Otherwise it matches the driver-backed variant: subclasses supply action
 * handling and a Startup and Shutdown pair.
 */
using System.ComponentModel;

using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace Galrito.CompactTalk.Framework.Devices
{
    public abstract class BasicElevatorAuxiliaryDriverlessDevice : BasicAccessoryDevice
    {
        /// <summary>
        /// Nested enum with the two scheme values, http and https, for subclasses to pick from.
        /// </summary>
        public enum Protocol
        {
            http,
            https
        }

        #region DefaultProperties

        // Get/set the elevator device that mounts this auxiliary device
        [Browsable(false)]
        public BasicElevatorDevice ElevatorDevice { get; set; }

        #endregion

        public BasicElevatorAuxiliaryDriverlessDevice(BasicService owner, string id, int opening)
            : base(owner, id, opening)
        {
        }

        public abstract override void DoAction(PickOrder order, string action);
        public abstract bool Startup();
        public abstract void Shutdown();
    }
}
