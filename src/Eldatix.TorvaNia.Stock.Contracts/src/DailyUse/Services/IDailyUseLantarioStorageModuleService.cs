/*
 * Contract for listing the Lantario storage module views of a device and assigning a data matrix
 * code to one of them.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseLantarioStorageModuleService
    {
        IQueryable<LantarioStorageModuleView> GetLantarioViews(string deviceId);

        LantarioStorageModuleView AssignLantarioDataMatrixCode(string id, string code, string deviceId);
    }
}
