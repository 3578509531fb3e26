using System;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Configuration;
using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Framework.ERP
{
    /// <summary>
    /// Immutable once built. The default constructor means success with a null ErrorReason; the
    /// two-argument form carries a failure and its reason.
    /// </summary>
    public class ImportResponse
    {
        public ImportResponse()
        {
            Success = true;
        }

        public ImportResponse(bool sucecss, string errorReason)
        {
            Success = sucecss;
            ErrorReason = errorReason;
        }

        public bool Success { get; private set; }
        public string ErrorReason { get; private set; }
    }

    /// <summary>
    /// An abstract implementation of a cave to iControl order importer. An implementation of the 
    /// order importer is used by the CaveCom service to provide support the dialog layer between
    /// Cave and iControl via iCom. After implementing the order importer, it should be referenced
    /// in the CaveCom assebly.
    /// </summary>
    public abstract class BasicOrderImporter : BasicControllableService
    {
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Implementations are created with the owning service and id. Startup returns false on
        /// failure, and new orders reach the service through the OnNewOrders event.
        /// </summary>
        public BasicOrderImporter(BasicService owner, String id)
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
        /// Starts the importer. This is called during CaveCom service startup.
        /// </summary>
        public abstract bool Startup();

        /// <summary>
        /// Informs the importer that is about to shut down. This occurs during 
        /// the CaveCom service shutdown.
        /// </summary>
        public abstract void Shutdown();

        /// <summary>
        /// Occurs when the import detects new orders.
        /// </summary>
        public abstract event OnNewOrders OnNewOrders;
    }

}
