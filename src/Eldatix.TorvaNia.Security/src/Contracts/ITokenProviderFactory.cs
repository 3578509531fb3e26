namespace Eldatix.TorvaNia.Security.Contracts
{
    /// <summary>
    /// One token provider per identity endpoint.
    /// </summary>
    public interface ITokenProviderFactory
    {
        ITokenProvider AdminPortal { get; }

        ITokenProvider ShopFloorInterface { get; }

        ITokenProvider ManagementPortal { get; }
    }
}
