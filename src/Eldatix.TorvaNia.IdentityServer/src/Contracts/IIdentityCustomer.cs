/*
 * Core customer identity: numeric id, brand, short name and secrets. Every IApplicationApiService
 * call receives one of these.
 */
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentityCustomer
    {
        int Id { get; }
        TorvaNiaBrand Brand { get; }
        string ShortName { get; }
        string Secret { get; }
        string ApexClientId { get; }
        string ApexSecret { get; }
    }
}
