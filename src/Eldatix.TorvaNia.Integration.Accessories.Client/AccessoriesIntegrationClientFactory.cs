namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    public sealed class AccessoriesIntegrationClientFactory : IAccessoriesIntegrationClientFactory
    {
        public IAccessoriesIntegrationClient Create() => new AccessoriesIntegrationClient();
    }
}
