namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// An import/export row that can ask for its entity to be deleted.
    /// </summary>
    public interface IRemovableType
    {
        bool IsDeleted { get; set; }
    }
}
