namespace Eldatix.TorvaNia.Domain.Model.Queries
{
    public enum SliceOperation
    {
        Take,
    }
}
