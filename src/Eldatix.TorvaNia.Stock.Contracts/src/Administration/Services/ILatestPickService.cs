/*
 * Asynchronously returns PickView entries for one item, with the caller giving how many picks to
 * return.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface ILatestPickService
    {
        Task<IEnumerable<PickView>> GetPicksAsync(string itemId, int numberOfPicks);
    }
}
