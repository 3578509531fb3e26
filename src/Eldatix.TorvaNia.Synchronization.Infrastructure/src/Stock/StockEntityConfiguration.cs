/*
 * Configures the stock entity itself for synchronization. It registers the type, the central stock
 * link, descriptive text, three custom fields, the address parts and the cost-allocation set
 * reference.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using System;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// The type is written as TorvaNia.Stock.Stock because inside this namespace a bare Stock
    /// resolves to the enclosing Infrastructure.Stock namespace, not to the entity class; TorvaNia
    /// resolves through the enclosing Eldatix namespace.
    /// </summary>
    public class StockEntityConfiguration : SynchronizationEntityConfiguration<TorvaNia.Stock.Stock>
    {
        public StockEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<TorvaNia.Stock.Stock> service, IEntityValidationService<TorvaNia.Stock.Stock> validator)
            : base(service, validator, typeof(TorvaNia.Stock.Stock).Name)
        {
            HasProperty(x => x.Type);
            HasProperty(x => x.CentralId);
            HasProperty(x => x.CentralStockInternalId);
            HasProperty(x => x.Description);
            HasProperty(x => x.Name);
            HasProperty(x => x.CustomField1);
            HasProperty(x => x.CustomField2);
            HasProperty(x => x.CustomField3);
            HasProperty(x => x.Street);
            HasProperty(x => x.StreetNumber);
            HasProperty(x => x.PostalCode);
            HasProperty(x => x.City);
            HasProperty(x => x.CountryCode);
            HasProperty(x => x.RegionCode);
            HasProperty(x => x.CostAllocationSetId);
            HasProperty(x => x.CostAllocationSetInternalId);
        }
    }
}
