/*
 * Builds on the Acl variant of the synchronization base for stock ACL entries and adds the stock
 * reference as both StockId and InternalStockId. The constructor passes "StockAcl" as the name.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class StockAclEntityConfiguration : SynchronizationAclEntityConfiguration<StockAcl>
    {
        public StockAclEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<StockAcl> service, IEntityValidationService<StockAcl> validator)
            : base(service, validator, typeof(StockAcl).Name)
        {
            HasProperty(x => x.StockId);
            HasProperty(x => x.InternalStockId);
        }
    }
}
