/*
 * Declares access to change tracking entries, as a query or by id.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Tracking;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IChangeTrackingEntryService
    {
        IQueryable<ChangeTrackingEntry> Get();
        ChangeTrackingEntry Get(string id);
    }
}
