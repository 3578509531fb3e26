using System;
using System.Linq;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Configuration;
using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Framework.ERP
{
    /// <summary>
    /// Flat import record. It has no Id, Status or CreatedTime like PickOrder, but adds box
    /// position, size and parameters and the Active flag.
    /// </summary>
    public class OrderImportRecord
    {

        /// <summary>
        /// Only Info1..Info5 get empty text. The other strings stay null, ServiceOpening is 0
        /// (PickOrder uses 1) and Mode is the enum's zero value.
        /// </summary>
        public OrderImportRecord() {
            Info1 = "";
            Info2 = "";
            Info3 = "";
            Info4 = "";
            Info5 = "";
        }

        public string TransId { get; set; }
        public string ElevatorName { get; set; }
        public int TrayNo { get; set; }
        public string TrayCoord { get; set; }
        public int ServiceOpening { get; set; }
        public long Priority { get; set; }
        public string ArtNo { get; set; }
        public string ArtDescr { get; set; }
        public float Quantity { get; set; }
        public float AckQuantity { get; set; }
        public float ExtAckQuantity { get; set; }
        public OrderMode Mode { get; set; }
        public int NoReturnOfTray { get; set; }
        public string Job { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string Info4 { get; set; }
        public string Info5 { get; set; }
        public string CurrentBoxName { get; set; }
        public int BoxXPos { get; set; }
        public int BoxXSize { get; set; }
        public int BoxYPos { get; set; }
        public int BoxYSize { get; set; }
        public int BoxParam1 { get; set; }
        public string BoxParam2 { get; set; }
        public bool Active { get; set; }
        public string Source { get; set; }
    }

    /// <summary>
    /// An abstract implementation of a cave to iControl order exporter. An implementation of the order 
    /// exporter is used by the CaveCom service to provide status feedback to external applications.
    /// This service can also store CompactTalk orders that often comes in real time from a PLC. 
    /// After implementing the order exporter, it should be referenced in the CaveCom assebly.
    /// </summary>
    public abstract class BasicOrderExporter : BasicControllableService
    {
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Created with the owning service and id. ConfigurationFile is only stored for the
        /// implementation to read.
        /// </summary>
        public BasicOrderExporter(BasicService owner, String id)
            : base(owner, id)
        {

        }

        /// <summary>
        /// Gets a handle to the configuration panel (User control) responsible for this
        /// implementation. Will be invoked whenever a global configuration panel needs to
        /// be generated.
        /// </summary>
        public abstract IConfigurationPanel GetConfigurationPanel();

        /// <summary>
        /// Starts the exporter. This is called during CaveCom service startup.
        /// </summary>
        public abstract bool Startup();

        /// <summary>
        /// Informs the export that is about to shut down. This occurs during 
        /// the CaveCom service shutdown.
        /// </summary>
        public abstract void Shutdown();

        /// <summary>
        /// Informs the exporter that an order has been updated. This method must be quick and effeicent because the call is synchroneous.
        /// </summary>
        public abstract void OnOrderStatusChanged(CTOrderStatusChangeEvent evt);
    }

}
