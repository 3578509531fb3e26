/*
 * Maps cost allocation levels between an id, an integer internal id and a level type name plus set
 * external id key, lists known ids, tells whether a level is a text level, and gives a level's set
 * external id.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface ICostAllocationLevelIdStore
    {
        string GetLevelId(string levelTypeName, string setExternalId);
        int GetLevelInternalId(string levelTypeName, string setExternalId);

        string GetLevelTypeName(string levelId);

        IReadOnlyCollection<string> GetIds();

        bool IsTextLevel(string id);

        string GetCASetExternalId(string levelId);
    }
}
