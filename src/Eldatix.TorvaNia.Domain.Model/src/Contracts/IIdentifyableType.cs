namespace Eldatix.TorvaNia.Domain.Model
{
    public interface IIdentifyableType
    {
        string Id { get; set; }
    }
}
