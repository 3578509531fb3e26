// Stand-in for the part of the Galrito CompactTalk framework that is not in this tree (not the real library).
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Framework.Services
{
    /// <summary>
    /// One node of the service tree a CompactTalk server reports: path, kind, state and children.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public class ServiceDescriptor
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public DescriptorType Type { get; set; }

        [DataMember]
        public ServiceState State { get; set; }

        [DataMember]
        public List<ServiceDescriptor> Children { get; set; } = new List<ServiceDescriptor>();
    }

    /// <summary>
    /// A named part of a CompactTalk server, owned by another service, with a state.
    /// </summary>
    public abstract class BasicService
    {
        protected BasicService(BasicService owner, string id)
        {
            Owner = owner;
            Id = id;
        }

        public BasicService Owner { get; }

        public string Id { get; }

        public ServiceState State { get; protected set; } = ServiceState.Initializing;
    }

    /// <summary>
    /// A service that can be paused and resumed.
    /// </summary>
    public abstract class BasicControllableService : BasicService
    {
        protected BasicControllableService(BasicService owner, string id) : base(owner, id)
        {
        }

        protected abstract bool OnPause();

        protected abstract bool OnResume();
    }
}

namespace Galrito.CompactTalk.Framework.Services
{
    using System.Collections.Concurrent;

    /// <summary>
    /// Registry of the services of one CompactTalk server, found by id or alias.
    /// </summary>
    public class ServiceManager
    {
        private static readonly ServiceManager Instance = new ServiceManager();
        private readonly ConcurrentDictionary<string, BasicService> _aliases = new ConcurrentDictionary<string, BasicService>();

        public static ServiceManager Get() => Instance;

        public void RegisterAlias(BasicService service, string alias)
        {
            _aliases[alias] = service;
        }
    }
}
