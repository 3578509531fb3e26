/*
 * Declares one query that returns ItemClassificationView rows for a window given as a number of
 * days.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IItemClassificationService
    {
        IQueryable<ItemClassificationView> GetItemClassifications(int numberOfDays);
    }
}
