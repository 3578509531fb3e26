using System;
using System.ComponentModel;

namespace Galrito.CompactTalk.Framework.Drivers
{
    ///<summary>
    ///This class is used for implementing BasicDriver, ie. a device driver, sharing the same
    ///physical connection/bus as other BasicBusNodeDriver:s. A typical example of this would be a
    ///device connecting to a CanOpen bus along with a number of other devices. Every device on
    ///the bus needs to have a unique identifier on the bus. From a software perspective This id
    ///is known as the "Node id", in the field it is either set electronically (DIP switch) or
    ///using a software configuration tool, but is more seldom set by the driver itself. If you
    ///have a single bus driver capable of connection a driver to a (physical) port you should
    ///use the straight implementation (this abstract class). But if your driver cannot operate
    ///on a physical port and need to share the physical port with another device you should
    ///implement this driver since this driver features two properties, Port and Node.
    ///</summary>
    public abstract class BasicBusNodeDriver : BasicDriver
    {
        /// <summary>
        /// Hidden from the property grid and assigned in code, so several node drivers can share
        /// one BasicBusDriver instance.
        /// </summary>
        [Category("Misc"),
        Browsable(false)]
        public BasicBusDriver BusDriver
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultValue(1) only informs the property grid. The property itself is 0 until assigned,
        /// and each node on a bus needs a distinct value.
        /// </summary>
        [Category("Misc"),
        Browsable(true),
        DefaultValue(1)]
        public Int32 Node
        {
            get;
            set;
        }

    };
}
