using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure
{
    public interface ILookupRepository
    {
        IQueryable<Lookup> Get();

        IEnumerable<LookupTranslations> GetTranslations();
    }
}
