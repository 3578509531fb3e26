namespace Eldatix.TorvaNia.Domain.Model
{
    public interface ILegacyCustomFieldsType
    {
        string CustomField1Name { get; set; }

        string CustomField2Name { get; set; }

        string CustomField3Name { get; set; }
    }
}
