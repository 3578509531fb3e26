/*
 * Gives API key records a database repository by binding ApiKey to the EntityDbRepository base
 * over the supplied DbContext, with no behaviour of its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class ApiKeyDbRepository : EntityDbRepository<ApiKey>, IApiKeyRepository
    {
        public ApiKeyDbRepository(DbContext context) : base(context)
        {
        }
    }
}
