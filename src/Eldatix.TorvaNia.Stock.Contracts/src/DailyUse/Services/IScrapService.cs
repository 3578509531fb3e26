/*
 * Contract for scrapping: single scraps under a transaction, a Transform over scraps for a device,
 * and a two-step Transform then AddMany over ActionScrapPair values.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IScrapService
    {
        void Add(Scrap entity, string transactionId);

        /// <summary>
        /// This overload returns scraps of the same type it is given, while the other builds
        /// ActionScrapPair values.
        /// </summary>
        IReadOnlyCollection<Scrap> Transform(IReadOnlyCollection<Scrap> scraps, string deviceId);

        IEnumerable<ActionScrapPair> Transform(ItemActionScrapQuantityView[] views, string deviceId);

        IEnumerable<ItemActionView> AddMany(IEnumerable<ActionScrapPair> pairs, string deviceId);
    }
}
