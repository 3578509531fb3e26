/*
 * Contract with one query that returns a union of item-device assignment views.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemDeviceAssignmentUnionService
    {
        IQueryable<ItemDeviceAssignmentView> GetUnion();
    }
}
