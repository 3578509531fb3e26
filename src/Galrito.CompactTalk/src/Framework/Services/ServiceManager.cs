/*
 * Declares the lifecycle states of a service, the serializable kinds of service descriptor, and
 * callbacks for state changes of the manager and of single services.
 */
using System.Runtime.Serialization;

using Galrito.CompactTalk.Framework.Devices;

namespace Galrito.CompactTalk.Framework.Services
{
    public enum ServiceState
    {
        Initializing,
        Stopped,
        Starting,
        Running,
        Paused,
        Error,
        NoLicense
    }

	[DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public enum DescriptorType
    {
		[EnumMember]
        Root,

		[EnumMember]
		Service,

		[EnumMember]
        ControllableService
    }

    public delegate void OnServiceManagerStateChanged(CTServiceStateChangedEvent evt);
    /// <summary>
    /// Passes both the old and the new state, along with error text.
    /// </summary>
    public delegate void OnServiceStateChanged( BasicService service, ServiceState oldState, ServiceState newState, string errorText );
}
