/*
 * Service for cost allocation levels with single and batch entity operations. It also switches two
 * levels' order, sets a level as physical, and deletes levels from their parent.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface ICostAllocationLevelService : IEntityService<CostAllocationLevel>, IManyEntitiesService<CostAllocationLevel>
	{
		bool SwitchOrder(string firstLevelId, string secondLevelId);
		CostAllocationLevel SetLevelAsPhysical(string levelId);
		void DeleteFromParent(IReadOnlyCollection<CostAllocationLevel> entities);
	}
}
