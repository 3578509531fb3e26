using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface ITransactionApiClient
    {
        Task<IReadOnlyCollection<Transaction>> GetTransactionsAsync(string siteId, DateTimeOffset from, DateTimeOffset to);
    }
}
