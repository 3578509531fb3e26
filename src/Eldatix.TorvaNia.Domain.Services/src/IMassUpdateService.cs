/*
 * Declares updating a batch of items and returning a set of strings.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IMassUpdateService<T>
    {
        ISet<string> UpdateMany(IReadOnlyCollection<T> items);
    }
}
