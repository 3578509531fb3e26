using System;
using System.Runtime.Serialization;

using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Framework.Devices
{
    /// <summary>
    /// This class holds the informations of an elevator.
    /// It will be transferred as result to some of the remote calls.
    /// </summary>
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public class ElevatorInfo
    {
        /// <summary>
        /// Technical identifier of the elevator.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// The partition (division) the elevator belongs to.
        /// </summary>
        [DataMember]
        public string Partition { get; set; }

        /// <summary>
        /// The version signature of the DCS device driver for the elevator.
        /// </summary>
        [DataMember]
        public string Signature { get; set; }

        /// <summary>
        /// The version string of the DCS device driver for the elevator.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// The serial number of the elevator.
        /// </summary>
        [DataMember]
        public int SerialNr { get; set; }

        /// <summary>
        /// The compatibility id of the elevator.
        /// </summary>
        [DataMember]
        public int CompatibilityId { get; set; }

        /// <summary>
        /// The current state of the elevator.
        /// </summary>
        [DataMember]
        public ServiceState Status { get; set; }

        /// <summary>
        /// Describes what is wrong if the elevator service is in state Error.
        /// </summary>
        [DataMember]
        public string ErrorText { get; set; }

        /// <summary>
        /// The service path of the elevator service.
        /// </summary>
        [DataMember]
        public string ServicePath { get; set; }

        /// <summary>
        /// Holds the opening informations of an elevator.
        /// </summary>
        [DataMember]
        public OpeningInfo[] OpeningInfo { get; set; }

        /// <summary>
        /// The tray serie length of the elevator devined by the DCS layer.
        /// 
        /// If this is set to Zero, the tray serie is not defined on DCS layer.
        /// </summary>
        [DataMember]
        public int TraySizeX { get; set; }

        /// <summary>
        /// The tray serie depth of the elevator devined by the DCS layer.
        /// 
        /// If this is set to Zero, the tray serie is not defined on DCS layer.
        /// </summary>
        [DataMember]
        public int TraySizeY { get; set; }

        /// <summary>
        /// Tells whether the elevator supports returning trays by opening.
        /// </summary>
        [DataMember]
        public bool SupportsReturnTraysByOpening { get; set; }

        /// <summary>
        /// Tells whether all openings of the elevator share one order queue.
        /// </summary>
        [DataMember]
        public bool SharedOrderQueue { get; set; }
    }

    /// <summary>
    /// This class holds the teach informations of an elevator.
    /// </summary>
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public class TeachInfo
    {
    }

    /// <summary>
    /// Holds the current state of a tray in an elevator.
    /// </summary>
	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public class Tray
    {
        /// <summary>
        /// If true, the tray is marked to be blocked and can not be scanned in currently.
        /// </summary>
        [DataMember]
        public bool     Blocked { get; set; }

        /// <summary>
        /// The actual height of the tray.
        /// </summary>
        [DataMember]
        public int      Height { get; set; }

        /// <summary>
        /// The floor number where the tray is currently stored.
        /// </summary>
        [DataMember]
        public int      Level { get; set; }

        /// <summary>
        /// The actual weight of the tray.
        /// </summary>
        [DataMember]
        public int      Weight { get; set; }

        /// <summary>
        /// The tray index (starting with 1).
        /// </summary>
        [DataMember]
        public int      Id { get; set; }

        /// <summary>
        /// If true, the tray is marked to be borrowed out at the moment.
        /// </summary>
        [DataMember]
        public bool     Borrowed { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Tray()
        {
            // Blocked is already false as the bool default, so this line only makes it explicit.
            // DataContractSerializer does not run this constructor when it builds a Tray from a
            // message. On the receiving side every member, Blocked included, therefore comes from
            // the wire.
            Blocked = false;
        }
    }
}
