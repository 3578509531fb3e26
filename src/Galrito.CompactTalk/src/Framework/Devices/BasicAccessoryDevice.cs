using System.ComponentModel;

using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace Galrito.CompactTalk.Framework.Devices
{
    // The base class of all services that mounts a device as its owner
    public abstract class BasicAccessoryDevice : BasicService
    {
        #region DefaultProperties

        // Get the service's parent elevator's opening
        [Browsable(false)]
        public int Opening { get; private set; }

        #endregion

        public BasicAccessoryDevice(BasicService owner, string id, int opening) :
            base(owner, id)
        {
            // Opening has a private setter, so it stays fixed for the device's lifetime.
            this.Opening = opening;
        }

        public abstract void DoAction(PickOrder order, string action);

        /// <summary>
        /// Reset and OnIdle do nothing by default; subclasses override only what they need.
        /// </summary>
        public virtual void Reset()
        {
        }

        //Called when elevator is idle
        public virtual void OnIdle()
        {
        }
    }
}
