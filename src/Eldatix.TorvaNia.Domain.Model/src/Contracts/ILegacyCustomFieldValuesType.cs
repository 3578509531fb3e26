namespace Eldatix.TorvaNia.Domain.Model
{
    public interface ILegacyCustomFieldValuesType
    {
        string CustomField1 { get; set; }

        string CustomField2 { get; set; }

        string CustomField3 { get; set; }
    }
}
