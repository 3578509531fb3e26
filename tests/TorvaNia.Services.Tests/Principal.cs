using System;
using System.Security.Claims;
using System.Threading;

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// Runs code as a user of the given customer (claim "cust_id", as the services read it).
    /// </summary>
    internal sealed class Principal : IDisposable
    {
        private readonly System.Security.Principal.IPrincipal _previous = Thread.CurrentPrincipal;

        public Principal(int customerId)
        {
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[]
            {
                new Claim(Eldatix.TorvaNia.Security.Claims.CustomerId, customerId.ToString()),
                new Claim(ClaimTypes.Name, "tester")
            }, "test"));
        }

        public void Dispose()
        {
            Thread.CurrentPrincipal = _previous;
        }
    }
}
