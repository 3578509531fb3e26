namespace Eldatix.TorvaNia.Domain.Model.Queries
{
    public enum SortDirection
    {
        Ascending,
        Descending,
    }
}
