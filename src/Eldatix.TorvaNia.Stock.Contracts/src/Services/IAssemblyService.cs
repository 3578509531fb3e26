using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// Reads an assembly, builds its pick list and picks from that list.
    /// </summary>
    public interface IAssemblyService
    {
        AssemblyModelView Get(string itemId, string deviceId);

        /// <summary>
        /// Creates the list from the given parameters. Return collection of the item location views.
        /// </summary>
        /// <param name="deviceId">Id of the device.</param>
        /// <param name="assemblyItemPicks">Assembly parameters.</param>
        /// <returns>The item location view.</returns>
        IEnumerable<ItemLocationForPickView> CreateListForPick(string deviceId, IEnumerable<ItemRelationAvailableForPickView> assemblyItemPicks);

        /// <summary>
        /// dataContext is typed as object, so its type is not checked when compiling.
        /// </summary>
        void PickFromList(IEnumerable<Pick> picks, string transactionId, object dataContext, string deviceId);

        /// <summary>
        /// pickListId ties the single assembly pick to a list.
        /// </summary>
        Pick PickAssembly(AssemblyQuantityModelView assemblyQuantity, string transactionId, string deviceId, string pickListId);
    }
}
