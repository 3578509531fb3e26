/*
 * Service for custom fields with single and batch operations. It returns custom field views keyed
 * by string, either for items or for a given CustomFieldEntity.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    public interface ICustomFieldService : IEntityService<CustomField>, IManyEntitiesService<CustomField>
    {
        IReadOnlyDictionary<string, CustomFieldView> GetItemCustomFieldViews();

        IReadOnlyDictionary<string, CustomFieldView> GetCustomFieldViews(CustomFieldEntity entity);
    }
}
