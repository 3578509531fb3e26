namespace Eldatix.TorvaNia.MasterData.Client
{
    public class MasterDataClientFactory : IMasterDataClientFactory
    {
        public IMasterDataClient Create() => new MasterDataClient();
    }
}
