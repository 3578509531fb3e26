/*
 * Maps device names to their ids and internal ids, and device ids back to names, from one
 * repository read at construction. Lookups return null, or 0 for internal ids, when the key is
 * null or unknown.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class DeviceIdStore : IDeviceIdStore
    {
        /// <remarks>
        /// [ Key::Name => Value::(InternalId, Id) ]
        /// </remarks>
        private IDictionary<string, (int InternalId, string Id)> _idCache;
        /// <remarks>
        /// [ Key::Id => Value::(InternalId, Name) ]
        /// </remarks>
        private IDictionary<string, (int InternalId, string Id)> _nameCache;
        private readonly IDeviceRepository _deviceRepository;

        public DeviceIdStore(IDeviceRepository deviceRepository)
        {
            _deviceRepository = deviceRepository;
            Fill();
        }

        private void Fill()
        {
            // The map is keyed by Name, so device names must be unique or ToDictionary throws
            // during construction.
            _idCache = _deviceRepository
                .Get()
                .Select(x => new
                {
                    InternalId = x.InternalId,
                    Id = x.Id,
                    Name = x.Name
                })
                .ToDictionary(x => x.Name, x => (x.InternalId, x.Id));

            // The reverse map is keyed by device Id; despite the tuple's Id label, its second slot
            // holds the device name taken from x.Key, as the remarks above describe.
            _nameCache = _idCache
                .ToDictionary(x => x.Value.Id, x => (x.Value.InternalId, x.Key));
        }

        public string GetDeviceId(string name)
        {
            return name != null && _idCache.ContainsKey(name)
                ? _idCache[name].Id
                : null;
        }

        public string GetDeviceName(string id)
        {
            // The name is read from the Id slot of the reverse map's tuple, which holds the device
            // name.
            return id != null && _nameCache.ContainsKey(id)
                ? _nameCache[id].Id
                : null;
        }

        public int GetDeviceInternalIdByName(string name)
        {
            // A miss returns 0, so an unknown name looks the same as a device whose InternalId is
            // 0.
            return name != null && _idCache.ContainsKey(name)
                ? _idCache[name].InternalId
                : 0;
        }
    }
}
