/*
 * Awaits a URI with a given delay, honouring cancellation. It returns no value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IUriChecker
    {
        Task WaitAsync(string uri, TimeSpan delay, CancellationToken cancellationToken);
    }
}
