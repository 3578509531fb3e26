using System.ComponentModel;

using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace Galrito.CompactTalk.Framework.Devices
{
    // The base class of all accessory services that mounts a elevator device as owner
    public abstract class BasicElevatorAccessoryDevice : BasicAccessoryDevice
    {
        #region DefaultProperties

        // Get/set the elevator device that mounts this accessory device
        [Browsable(false)]
        public BasicElevatorDevice ElevatorDevice { get; set; }

        #endregion

        public BasicElevatorAccessoryDevice(BasicService owner, string id, int opening)
            : base(owner, id, opening)
        {
        }

        /// <summary>
        /// Kept abstract, so concrete elevator accessories must implement DoAction. This type adds
        /// no Startup or Shutdown.
        /// </summary>
        public abstract override void DoAction(PickOrder order, string action);
    }
}
