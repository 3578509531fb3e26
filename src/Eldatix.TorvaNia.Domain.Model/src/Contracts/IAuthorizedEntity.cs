using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// An entity whose access is given by ACL entries.
    /// </summary>
    public interface IAuthorizedEntity
    {
    }

    /// <summary>
    /// An entity whose access is given by its ACL entries.
    /// </summary>
    public interface IAuthorizedEntity<TAcl> : IAuthorizedEntity
    {
        ICollection<TAcl> Acl { get; set; }
    }
}
