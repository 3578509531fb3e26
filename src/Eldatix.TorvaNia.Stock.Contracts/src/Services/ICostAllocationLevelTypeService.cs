/*
 * Service for cost allocation level types with single and batch entity operations, plus creation
 * of default types.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface ICostAllocationLevelTypeService : IEntityService<CostAllocationLevelType>, IManyEntitiesService<CostAllocationLevelType>
	{
		IEnumerable<CostAllocationLevelType> CreateDefaults();
	}
}
