/*
 * Exposes serialized item instance comments through the generic entity service without adding
 * behaviour of its own. The constructor passes the repository and copier straight to the base,
 * with null as its third argument.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class SerializedItemInstanceCommentService : EntityService<SerializedItemInstanceComment>, ISerializedItemInstanceCommentService
    {
        public SerializedItemInstanceCommentService(ISerializedItemInstanceCommentRepository repository, ObjectCopier copier)
            : base(repository, copier, null)
        {
        }
    }
}
