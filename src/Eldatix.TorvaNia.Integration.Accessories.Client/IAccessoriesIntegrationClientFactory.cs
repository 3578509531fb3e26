namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    public interface IAccessoriesIntegrationClientFactory
    {
        IAccessoriesIntegrationClient Create();
    }
}
