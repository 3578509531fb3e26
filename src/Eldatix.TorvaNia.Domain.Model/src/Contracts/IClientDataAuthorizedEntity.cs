namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// Marks client data whose access follows the entity it belongs to.
    /// </summary>
    public interface IClientDataAuthorizedEntity
    {
    }
}
