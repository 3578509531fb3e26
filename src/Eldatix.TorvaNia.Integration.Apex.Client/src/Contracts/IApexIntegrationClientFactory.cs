namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IApexIntegrationClientFactory
    {
        IApexIntegrationClient CreateApexIntegrationClient();
        IApexIntegrationClient CreateApexIntegrationClient(string token);
    }
}
