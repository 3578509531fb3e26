using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse;

namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    public interface IAccessoriesIntegrationClient
    {
        Task ReceiveCardDataAsync(string data);

        Task<DailyUseUserKeyType[]> GetLoginMethodsAsync();
    }
}
