namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// A customer's entity: identified, versioned, removable and limited to its customer.
    /// </summary>
    public interface IEntity : IIdentifyableType, IDbIdentifyableType, IModifyableType, ICustomerType, IRemovableType
    {
    }
}
