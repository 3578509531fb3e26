namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum CustomFieldType
    {
        Text,
        List,
        Boolean,
        DateTime,
        Date,
        Lookup,
    }
}
