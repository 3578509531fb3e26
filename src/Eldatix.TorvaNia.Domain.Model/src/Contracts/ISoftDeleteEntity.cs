namespace Eldatix.TorvaNia.Domain.Model
{
    public interface ISoftDeleteEntity
    {
        bool IsDeleted { get; set; }
    }
}
