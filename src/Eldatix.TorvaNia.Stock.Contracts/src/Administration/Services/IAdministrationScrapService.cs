/*
 * Declares one operation that scraps a batch of Scrap entries under a single shared reason and
 * returns Scrap results.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Administration;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationScrapService
    {
        IEnumerable<Scrap> ScrapItems(Scrap[] scraps, string reason);
    }
}
