/*
 * GetLegacyCustomFields returns the string array that GetSfiItemCustomFields takes, which returns
 * a read-only map from string to field view.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemCustomFieldValueService
    {
        ICollection<CustomField> GetNewOrLegacy();
        string[] GetLegacyCustomFields();
        IReadOnlyDictionary<string, CustomFieldView> GetSfiItemCustomFields(string[] legacyCustomFields);
    }
}
