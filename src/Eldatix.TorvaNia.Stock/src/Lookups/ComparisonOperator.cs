namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Operator of a filter value.
    /// </summary>
    public enum ComparisonOperator
    {
        Equal = 0,
        GreaterThan = 1,
    }
}
