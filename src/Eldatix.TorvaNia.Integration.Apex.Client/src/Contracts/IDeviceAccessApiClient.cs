using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IDeviceAccessApiClient
    {
        Task<string> SetProductDefaultQuantityLimitAsync(string siteId, string costAllocationInstanceId, int quantity = 0);
        Task<string> SetProductQuantityLimitAsync(string siteId, string costAllocationInstanceId, string itemId, int quantity = -1);
        Task RemoveProductQuantityLimitAsync(string productAccessId);
        Task<IReadOnlyCollection<ProductQuantityLimit>> GetProductsQuantityLimitsAsync(string siteId, string costAllocationInstanceId);
        Task<IReadOnlyCollection<PositionGroupAccess>> GetPositionGroupsAccessAsync(string deviceSerialNumber, string allocationInstanceId);
        Task<string> CreatePositionGroupAccessAsync(string deviceSerialNumber, string allocationInstance, IReadOnlyCollection<PositionGroup> positions);
        Task UpdatePositionGroupAccessAsync(string positionGroupAccessId, IReadOnlyCollection<PositionGroup> positions);
    }
}
