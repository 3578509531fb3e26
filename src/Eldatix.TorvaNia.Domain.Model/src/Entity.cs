namespace Eldatix.TorvaNia.Domain.Model
{
	/// <summary>
	/// Declares no members; it adds only the ISoftDeleteEntity and IRemovableType markers to EntityBase.
	/// </summary>
	public abstract class Entity : EntityBase, ISoftDeleteEntity, IRemovableType
	{
	}
}
