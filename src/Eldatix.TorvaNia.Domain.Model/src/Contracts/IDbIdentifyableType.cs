namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// Internal database key, used for selection and ordering only.
    /// </summary>
    public interface IDbIdentifyableType
    {
        int InternalId { get; set; }
    }
}
