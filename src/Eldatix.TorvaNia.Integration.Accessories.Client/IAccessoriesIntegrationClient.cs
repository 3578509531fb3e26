using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    public interface IAccessoriesIntegrationClient
    {
        Task ReceiveCardDataAsync(string data);
    }
}
