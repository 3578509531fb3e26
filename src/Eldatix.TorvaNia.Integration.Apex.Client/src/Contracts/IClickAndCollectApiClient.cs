using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IClickAndCollectApiClient
    {
        Task<IReadOnlyCollection<LockerCode>> GenerateLockerCodesAsync(string siteId, string deviceSerialNumber, int position);
        Task<IReadOnlyCollection<LockerCode>> GetAvailableLockerCodesAsync(string deviceSerialNumber);
        Task<LockerCodeStatus> GetLockerCodeStatusAsync(LockerCode lockerCode);
    }
}
