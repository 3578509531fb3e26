namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum CustomerState
    {
        Demo,
        Transitioning,
        Live,
    }
}
