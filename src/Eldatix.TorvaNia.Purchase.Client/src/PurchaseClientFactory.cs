namespace Eldatix.TorvaNia.Purchase.Client
{
    public class PurchaseClientFactory : IPurchaseClientFactory
    {
        public IPurchaseClient Create() => new PurchaseClient();
    }
}
