using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// A view whose access follows the entities it shows.
    /// </summary>
    public interface IAuthorizedViewEntity
    {
        string Id { get; }

        IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo();
    }
}
