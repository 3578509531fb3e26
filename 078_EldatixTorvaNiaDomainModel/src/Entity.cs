namespace Eldatix.TorvaNia.Domain.Model
{
	/// <summary>
	/// Declares no members; it adds only the ISoftDeleteEntity marker to EntityBase.
	/// </summary>
	public abstract class Entity : EntityBase, ISoftDeleteEntity
	{
	}
}
