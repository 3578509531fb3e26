namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// An event that carries cost allocation steps (Level{n}Id, Definition{n}Id, ... by order).
    /// </summary>
    public interface ICostAllocationEvent
    {
        string PhysicalLevelId { get; set; }
    }
}
