/*
 * Treats two entities as equal when their Id strings match ordinally; a null entity counts as
 * having a null Id.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	using System.Collections.Generic;
	using TorvaNia.Domain.Model;


	internal class EntityIdEqualityComparer : EqualityComparer<IEntity>
	{
		public override bool Equals(IEntity x, IEntity y)
		{
			return EqualityComparer<string>.Default.Equals(x?.Id, y?.Id);
		}

		public override int GetHashCode(IEntity obj)
		{
			return EqualityComparer<string>.Default.GetHashCode(obj?.Id);
		}
	};
}
