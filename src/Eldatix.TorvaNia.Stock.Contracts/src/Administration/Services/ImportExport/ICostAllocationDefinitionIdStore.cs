/*
 * Maps cost allocation definitions between an id and a value, level type name and set external id
 * key, lists known ids, and reports per id whether custom values are allowed.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface ICostAllocationDefinitionIdStore
    {
        string GetDefinitionId(string value, string levelTypeName, string setExternalId);

        (string value, string levelTypeName, string setExternalId)? GetDefinitionNames(string definitionId);

        IReadOnlyCollection<string> GetIds();

        bool IsCustomValueAllowed(string id);
    }
}
