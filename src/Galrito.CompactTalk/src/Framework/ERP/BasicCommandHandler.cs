using System;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Configuration;
using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Framework.ERP
{
    /// <summary>
    /// An abstract implementation of a cave to iControl command handler. An implementation of the 
    /// command hander is used by the CaveCom service to provide support the dialog layer between
    /// Cave and iControl via iCom. After implementing the command handler, it should be referenced
    /// in the CaveCom assebly, along with registrering the command handlers provied command in the
    /// apropirate resource xml file.
    /// </summary>
    public abstract class BasicCommandHandler : BasicControllableService
    {
        /// <summary>
        /// Only stored here; the base class never reads it.
        /// </summary>
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Implementations are created with their owning service and id. Startup runs at service
        /// start and returns false on failure, and Shutdown runs at service stop.
        /// </summary>
        public BasicCommandHandler(BasicService owner, String id)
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
        /// Starts the command handler. This is called during CaveCom service startup.
        /// </summary>
        public abstract bool Startup();

        /// <summary>
        /// Informs the command handler that is about to shut down. This occurs during 
        /// the CaveCom service shutdown.
        /// </summary>
        public abstract void Shutdown();

        /// <summary>
        /// Each handler must report its OrderQueueMode; nothing in the base class uses it.
        /// </summary>
        public abstract OrderQueueMode QueueMode { get; }
    }
}
