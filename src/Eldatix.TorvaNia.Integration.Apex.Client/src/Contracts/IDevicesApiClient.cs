using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IDevicesApiClient
    {
        Task<DeviceInfo> GetDeviceInfoAsync(string deviceSerialNumber);
        Task<IReadOnlyCollection<PositionInfo>> GetPositionsAsync(string deviceSerialNumber);
        Task<IReadOnlyCollection<DeviceLog>> GetDeviceLogAsync(string deviceSerialNumber, string logType, DateTimeOffset from, DateTimeOffset to);
    }
}
