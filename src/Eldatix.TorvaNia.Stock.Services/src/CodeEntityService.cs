/*
 * Stores code entities through the shared base service, giving any entity added without an Id a
 * new GUID string before the base Add runs.
 */
using System;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CodeEntityService : StockEntityService<CodeEntity>, ICodeEntityService
    {
        public CodeEntityService(ICodeEntityRepository repository, ObjectCopier copier)
            : base(repository, copier, null)
        {
        }

        public override void Add(CodeEntity item)
        {
            // A null or empty Id counts as missing; any other Id is passed on unchanged.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }
    }
}
