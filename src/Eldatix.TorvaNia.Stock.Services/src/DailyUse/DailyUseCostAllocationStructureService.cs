/*
 * Narrows the cost-allocation structures of a device's active set to those the current user or
 * role may use, and derives from them the item ids and level definitions a picker can offer. The
 * item-id and level-value queries first check whether the principal holds a cost-allocation
 * override privilege. If it does, filtering is skipped: item-id methods return a single null
 * entry, and GetValuesForLevel offers every active definition of the level. Otherwise structures
 * pass through a user/role filter, then an item ACL or item filter, then a path filter over the
 * eight LevelN/DefinitionN column pairs. User name and role are read from Thread.CurrentPrincipal
 * on every call.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using Eldatix.TorvaNia.Domain.Model.AccessControl;
	using Eldatix.TorvaNia.Domain.Model.Lookups;
	using Eldatix.TorvaNia.Infrastructure.Data;
	using Eldatix.TorvaNia.Security;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
	using Eldatix.TorvaNia.Stock.DailyUse;
	using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

	public partial class DailyUseCostAllocationStructureService : CostAllocationStructureService, IDailyUseCostAllocationStructureService
	{
		private readonly ICostAllocationDefinitionRepository _definitionRepository;
		private readonly IItemAclRepository _itemAclRepository;
		private readonly IEntityThumbnailRepository _thumbnailRepository;
		private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
		private readonly IDeviceViewService _deviceView;

		/// <summary>
		/// The structure repository and copier go to the base class, whose Get() supplies the
		/// unscoped structures that Get(deviceId) narrows.
		/// </summary>
		public DailyUseCostAllocationStructureService(
			ICostAllocationStructureRepository repository,
			ICostAllocationDefinitionRepository definitionRepository,
			IItemAclRepository itemAclRepository,
			IEntityThumbnailRepository thumbnailRepository,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            IDeviceViewService deviceView,
			ObjectCopier copier) : base(repository, copier)
		{
			this._definitionRepository = definitionRepository;
			this._itemAclRepository = itemAclRepository;
			this._thumbnailRepository = thumbnailRepository;
			this._shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
			this._deviceView = deviceView;
		}

		public IQueryable<CostAllocationStructure> Get(string deviceId)
        {
            // The device view resolves which cost-allocation set is active for the device. Only
            // structures whose SetId equals that set are returned, so every other query here is
            // scoped to one set.
            var setId = this._deviceView.GetActiveCASet(deviceId);

            return base.Get().Where(x => x.SetId == setId);
        }

        public IQueryable<string> GetItemIds(string deviceId, string userName, string role, string[] structure)
        {
            var hasCaOverrides = this.HasCaOverrides();

            // With an override, no structure is read and the caller gets a one-element array whose
            // only entry is null.
            if (hasCaOverrides)
            {
                return new string[1].AsQueryable();
            }

            var activeSet = this._deviceView.GetActiveCASet(deviceId);
            
            var structuresQuery = this.Get(deviceId);

            // Any() runs the set query once. An empty active set gives the same single-null result
            // as an override.
            if (!structuresQuery.Any())
            {
                return new string[1].AsQueryable();
            }

            // The user/role filter runs before the item ACL join. The join returns an in-memory
            // sequence, so AsQueryable wraps an enumerable rather than a database query.
            structuresQuery = this.GetFilteredStructuresByUser(structuresQuery, userName, role, hasCaOverrides);
            structuresQuery = this.GetFilteredStructuresByItemAcl(structuresQuery, userName, role).AsQueryable();

            // With a null structure array, GetFilteredStructures returns its input unchanged.
            // GroupBy on ItemId then yields each distinct item id once, null included.
            var resultQuery = DailyUseCostAllocationStructureService.GetFilteredStructures(structuresQuery, null, structure).GroupBy(s => s.ItemId).Select(g => g.Key);

            return resultQuery;
        }

        public IDictionary<string, string[]> GetManyItemIds(string deviceId, string userName, string role, IDictionary<string, string[]> pickListsCaStructures)
        {
            var hasCaOverrides = this.HasCaOverrides();

            // An empty pick-list dictionary gives an empty result. Under an override, every key
            // maps to a one-element array holding null.
            if (hasCaOverrides || pickListsCaStructures.Count <= 0)
            {
                return pickListsCaStructures.ToDictionary(x => x.Key, x => new string[1]);
            }

            var activeSet = this._deviceView.GetActiveCASet(deviceId);

            var structuresQuery = this.Get(deviceId);

            // The count covers the whole active set, before the user and ACL filters, and only
            // chooses between the two strategies below.
            var structureCount = structuresQuery.Count();

            if (structureCount <= 0)
            {
                return pickListsCaStructures.ToDictionary(x => x.Key, x => new string[1]);
            }

            structuresQuery = this.GetFilteredStructuresByUser(structuresQuery, userName, role, hasCaOverrides);
            structuresQuery = this.GetFilteredStructuresByItemAcl(structuresQuery, userName, role).AsQueryable();

            // Example: 20 pick lists over 15000 structures take this branch. Each entry's ToArray
            // enumerates the filtered structure sequence again, once per key.
            if (pickListsCaStructures.Count < 50 && structureCount > 10000)
            {
                return pickListsCaStructures.ToDictionary(
                    x => x.Key,
                    x => DailyUseCostAllocationStructureService.GetFilteredStructures(structuresQuery, null, x.Value).GroupBy(s => s.ItemId).Select(g => g.Key).ToArray());
            }

            // Otherwise the filtered structures are enumerated once into an array. Every pick list
            // then uses the in-memory GetFilteredStructures overload on that same array.
            var structures = structuresQuery.ToArray();
            
            return pickListsCaStructures.ToDictionary(
                x => x.Key,
                x => DailyUseCostAllocationStructureService.GetFilteredStructures(structures, null, x.Value).GroupBy(s => s.ItemId).Select(g => g.Key)
                    .ToArray());
        }

        /// <summary>
        /// The active definitions of levelId that the device's structures offer after the
        /// previous choices, for this user or role and item. With overrides, or with no structures
        /// in the active set, every active definition of the level is offered.
        /// </summary>
        public IQueryable<CostAllocationDefinitionView> GetValuesForLevel(string userName, string role, string levelId, string[] previousIds, string itemId, string deviceId)
        {
            // Candidates are the active definitions of the requested level. Under an override, or
            // when the active set has no structures, this list is returned unchanged.
            var definitions = this._definitionRepository.Get().Where(d => d.LevelId == levelId && d.IsActive);
            var hasCaOverrides = this.HasCaOverrides();
            var structuresQuery = this.Get(deviceId);

            if (!hasCaOverrides && structuresQuery.Any())
            {
                // A null previousIds counts as no earlier choices, so grouping later uses index 0
                // and Definition0Id.
                previousIds = previousIds ?? new string[0];
                structuresQuery = this.GetFilteredStructuresByUser(structuresQuery, userName, role, hasCaOverrides);
                // The single-item filter is used here in place of the item ACL join, so ACL read
                // rights do not narrow level values.
                structuresQuery = this.GetFilteredStructuresByItem(structuresQuery, itemId, hasCaOverrides);
                // GetFilteredStructures overwrites empty entries of previousIds with null before
                // comparing them.
                structuresQuery = DailyUseCostAllocationStructureService.GetFilteredStructures(structuresQuery, levelId, previousIds);

                // The definition chosen at this level stands at the position after the previous ones.
                var definitionIds = this.CreateGroupedCostAllocationStructures(structuresQuery, previousIds.Length).Select(g => g.Key).ToArray();
                // Contains runs against the materialized id array, so the definition query only
                // needs a membership test on Id.
                definitions = definitions.Where(d => definitionIds.Contains(d.Id));
            }

            // Matching definitions are converted to views with the thumbnail repository. The shown
            // code does not order the result.
            return DailyUseCostAllocationDefinitionService.ToViews(definitions, this._thumbnailRepository);
        }

        public IQueryable<CostAllocationStructure> GetForPrincipal(string deviceId)
        {
            // Only the user/role filter is applied here. There is no item ACL or path filtering,
            // and an override returns the whole active set.
            var userName = Thread.CurrentPrincipal.GetUserName();
            var role = Thread.CurrentPrincipal.GetRole();
            var structuresQuery = this.Get(deviceId);
            var hasCaOverrides = this.HasCaOverrides();

            return this.GetFilteredStructuresByUser(structuresQuery, userName, role, hasCaOverrides);
        }

		/// <summary>
		/// A user entry decides first. A role entry grants an override only if no user entry for
		/// the same principal withholds it.
		/// </summary>
		private bool HasCaOverrides()
		{
			var userName = Thread.CurrentPrincipal.GetUserName();
			var role = Thread.CurrentPrincipal.GetRole();

			// A single query loads every privilege row whose Name equals the user name or the
			// role. Later checks run on this in-memory array.
			var privileges = this._shopFloorPrivilegesRepository.Get().Where(x => x.Name == userName || x.Name == role).Select(x => new { x.Name, x.Type, x.CanOverrideCaRules }).ToArray();

			// If no loaded row carries the override flag, the type checks below are skipped.
			if (!privileges.Any(x => x.CanOverrideCaRules))
			{
				return false;
			}

			// A User-typed row for this user with the flag set grants the override whatever the
			// role rows say.
			if (privileges.Any(x => x.CanOverrideCaRules && x.Name == userName && x.Type == AclType.User))
			{
				return true;
			}

			// Example: a Role row for the role has the flag, but a User row for the user does not;
			// this condition fails and the method returns false. Without that User row, it returns
			// true.
			if (privileges.Any(x => x.CanOverrideCaRules && x.Name == role && x.Type == AclType.Role) && !privileges.Any(x => !x.CanOverrideCaRules && x.Name == userName && x.Type == AclType.User))
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// A structure passes if it names no item, if no item was requested, or if its ItemId
        /// equals the requested one. An override returns the input untouched.
        /// </summary>
        private IQueryable<CostAllocationStructure> GetFilteredStructuresByItem(IQueryable<CostAllocationStructure> structures, string itemId, bool hasCaOverrides)
        {
            if (hasCaOverrides)
            {
                return structures;
            }

            return structures.Where(s => s.ItemId == null || itemId == null || s.ItemId == itemId);
        }

        /// <summary>
        /// A structure passes if it is a User row for this user name, or a Role row for this role
        /// or with a null Name; a Role row with null Name applies to every principal. An override
        /// returns the input untouched.
        /// </summary>
        private IQueryable<CostAllocationStructure> GetFilteredStructuresByUser(IQueryable<CostAllocationStructure> structures, string userName, string role, bool hasCaOverrides)
        {
            if (hasCaOverrides)
            {
                return structures;
            }

            return structures.Where(s => (s.Name == userName && s.AclType == AclType.User) || ((s.Name == role || s.Name == null) && s.AclType == AclType.Role));
        }

        /// <summary>
        /// This in-memory overload uses the same predicate as the IQueryable one above, so the two
        /// must be changed together.
        /// </summary>
        private IEnumerable<CostAllocationStructure> GetFilteredStructuresByUser(IEnumerable<CostAllocationStructure> structures, string userName, string role, bool hasCaOverrides)
        {
            if (hasCaOverrides)
            {
                return structures;
            }

            return structures.Where(s => (s.Name == userName && s.AclType == AclType.User) || ((s.Name == role || s.Name == null) && s.AclType == AclType.Role));
        }

        /// <summary>
        /// No override check is made here. Callers only reach this method after ruling overrides
        /// out.
        /// </summary>
        private IEnumerable<CostAllocationStructure> GetFilteredStructuresByItemAcl(IEnumerable<CostAllocationStructure> structures, string userName, string role)
        {
            // Item ACL rows for the user (User type) and the role (Role type) are loaded into
            // memory so that the join below runs as LINQ to objects.
            var itemAcls = this._itemAclRepository.Get().Where(acl => (acl.Name == userName && acl.Type == AclType.User) || (acl.Name == role && acl.Type == AclType.Role)).AsEnumerable();
            
            // The left join keeps a structure with no ACL row for its item. It also keeps one copy
            // for each ACL row that includes Read, so a structure can appear twice when both user
            // and role rows grant Read. Callers group by ItemId afterwards, which collapses such
            // duplicates.
            structures = (from structure in structures
                      join acl in itemAcls on structure.ItemId equals acl.ItemId into joinedAcls
                      from acl in joinedAcls.DefaultIfEmpty()
                      where acl == null || (acl.Permissions & AccessRight.Read) == AccessRight.Read
                      select structure);

            return structures;
        }

        /// <summary>
        /// previousIds holds the definitions chosen at levels 0, 1, … in order, and levelId is the
        /// level to offer next. Example: previousIds {"a","b"} with levelId "L" keeps rows where
        /// Definition0Id is "a", Definition1Id is "b" and Level2Id is "L".
        /// </summary>
        private static IQueryable<CostAllocationStructure> GetFilteredStructures(IQueryable<CostAllocationStructure> structures, string levelId, string[] previousIds)
		{
			// Only when both are null is the input returned as is. A null previousIds with a
			// non-null levelId reaches the Length access below and throws.
			if (levelId == null && previousIds == null)
            {
				return structures;
            }

            // The loop runs one step past the last choice so that index 0 can also handle an empty
            // previousIds.
            for (var index = 0; index <= previousIds.Length; index++)
            {
                // Empty strings become null in the caller's own array, so an empty choice matches
                // a null DefinitionN column.
                if (index < previousIds.Length && string.IsNullOrEmpty(previousIds[index]))
                {
                    previousIds[index] = null;
                }

                // With no earlier choices, only the level filter on column 0 applies.
                if (index == 0 && previousIds.Length == 0 && levelId != null)
                {
                    structures = structures.Where(s => s.Level0Id == levelId);
                }

                if (index == 0 && previousIds.Length != 0)
                {
                    // Ordering by a constant key keeps the array order, so
                    // Skip(0).FirstOrDefault() selects previousIds[0]. The following blocks do the
                    // same for positions 1 to 7.
                    structures = structures.Where(s => s.Definition0Id == previousIds.OrderBy(i => 0).Skip(0).FirstOrDefault());

                    // The level filter applies to the column after the last choice, because the
                    // next level sits at position previousIds.Length.
                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level1Id == levelId);
                    }
                }

                if (index == 1 && previousIds.Length > 1)
                {
                    structures = structures.Where(s => s.Definition1Id == previousIds.OrderBy(i => 0).Skip(1).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level2Id == levelId);
                    }
                }

                if (index == 2 && previousIds.Length > 2)
                {
                    structures = structures.Where(s => s.Definition2Id == previousIds.OrderBy(i => 0).Skip(2).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level3Id == levelId);
                    }
                }

                if (index == 3 && previousIds.Length > 3)
                {
                    structures = structures.Where(s => s.Definition3Id == previousIds.OrderBy(i => 0).Skip(3).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level4Id == levelId);
                    }
                }

                if (index == 4 && previousIds.Length > 4)
                {
                    structures = structures.Where(s => s.Definition4Id == previousIds.OrderBy(i => 0).Skip(4).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level5Id == levelId);
                    }
                }

                if (index == 5 && previousIds.Length > 5)
                {
                    structures = structures.Where(s => s.Definition5Id == previousIds.OrderBy(i => 0).Skip(5).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level6Id == levelId);
                    }
                }

                if (index == 6 && previousIds.Length > 6)
                {
                    structures = structures.Where(s => s.Definition6Id == previousIds.OrderBy(i => 0).Skip(6).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level7Id == levelId);
                    }
                }

                // Position 7 is the last column pair, so no level filter follows it. Entries
                // beyond index 7 are never compared.
                if (index == 7 && previousIds.Length > 7)
                {
                    structures = structures.Where(s => s.Definition7Id == previousIds.OrderBy(i => 0).Skip(7).FirstOrDefault());
                }
            }

            return structures;
		}

        /// <summary>
        /// In-memory twin of the IQueryable overload above; both follow the same rules and must
        /// stay in step.
        /// </summary>
        private static IEnumerable<CostAllocationStructure> GetFilteredStructures(IEnumerable<CostAllocationStructure> structures, string levelId, string[] previousIds)
        {
            if (levelId == null && previousIds == null)
            {
                return structures;
            }

            for (var index = 0; index <= previousIds.Length; index++)
            {
                if (index < previousIds.Length && string.IsNullOrEmpty(previousIds[index]))
                {
                    previousIds[index] = null;
                }

                if (index == 0 && previousIds.Length == 0 && levelId != null)
                {
                    structures = structures.Where(s => s.Level0Id == levelId);
                }

                if (index == 0 && previousIds.Length != 0)
                {
                    structures = structures.Where(s => s.Definition0Id == previousIds.OrderBy(i => 0).Skip(0).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level1Id == levelId);
                    }
                }

                if (index == 1 && previousIds.Length > 1)
                {
                    structures = structures.Where(s => s.Definition1Id == previousIds.OrderBy(i => 0).Skip(1).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level2Id == levelId);
                    }
                }

                if (index == 2 && previousIds.Length > 2)
                {
                    structures = structures.Where(s => s.Definition2Id == previousIds.OrderBy(i => 0).Skip(2).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level3Id == levelId);
                    }
                }

                if (index == 3 && previousIds.Length > 3)
                {
                    structures = structures.Where(s => s.Definition3Id == previousIds.OrderBy(i => 0).Skip(3).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level4Id == levelId);
                    }
                }

                if (index == 4 && previousIds.Length > 4)
                {
                    structures = structures.Where(s => s.Definition4Id == previousIds.OrderBy(i => 0).Skip(4).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level5Id == levelId);
                    }
                }

                if (index == 5 && previousIds.Length > 5)
                {
                    structures = structures.Where(s => s.Definition5Id == previousIds.OrderBy(i => 0).Skip(5).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level6Id == levelId);
                    }
                }

                if (index == 6 && previousIds.Length > 6)
                {
                    structures = structures.Where(s => s.Definition6Id == previousIds.OrderBy(i => 0).Skip(6).FirstOrDefault());

                    if (index + 1 == previousIds.Length && levelId != null)
                    {
                        structures = structures.Where(s => s.Level7Id == levelId);
                    }
                }

                if (index == 7 && previousIds.Length > 7)
                {
                    structures = structures.Where(s => s.Definition7Id == previousIds.OrderBy(i => 0).Skip(7).FirstOrDefault());
                }
            }

            return structures;
        }

        /// <summary>
        /// Groups by the DefinitionN column at the given position. Indexes 0 to 6 pick their own
        /// column, and any other value, 7 included, falls through to Definition7Id.
        /// </summary>
        private IQueryable<IGrouping<string, CostAllocationStructure>> CreateGroupedCostAllocationStructures(IQueryable<CostAllocationStructure> structures, int index)
        {
            if (index == 0)
            {
                return structures.GroupBy(s => s.Definition0Id);
            }
            else if (index == 1)
            {
                return structures.GroupBy(s => s.Definition1Id);
            }
            else if (index == 2)
            {
                return structures.GroupBy(s => s.Definition2Id);
            }
            else if (index == 3)
            {
                return structures.GroupBy(s => s.Definition3Id);
            }
            else if (index == 4)
            {
                return structures.GroupBy(s => s.Definition4Id);
            }
            else if (index == 5)
            {
                return structures.GroupBy(s => s.Definition5Id);
            }
            else if (index == 6)
            {
                return structures.GroupBy(s => s.Definition6Id);
            }

            return structures.GroupBy(s => s.Definition7Id);
        }

        /// <summary>
        /// The eight LevelN/DefinitionN pairs become eight steps with Order 0 to 7. Pairs with null
        /// values still produce a step, so the list always has eight entries.
        /// </summary>
        private ICollection<CostAllocationStructureStep> CreateCostAllocationStructureSteps(CostAllocationStructure structure)
        {
            return new List<CostAllocationStructureStep>
            {
                new CostAllocationStructureStep
                {
                    Order = 0,
                    LevelId = structure.Level0Id,
                    DefinitionId = structure.Definition0Id
                },
                new CostAllocationStructureStep
                {
                    Order = 1,
                    LevelId = structure.Level1Id,
                    DefinitionId = structure.Definition1Id
                },
                new CostAllocationStructureStep
                {
                    Order = 2,
                    LevelId = structure.Level2Id,
                    DefinitionId = structure.Definition2Id
                },
                new CostAllocationStructureStep
                {
                    Order = 3,
                    LevelId = structure.Level3Id,
                    DefinitionId = structure.Definition3Id
                },
                new CostAllocationStructureStep
                {
                    Order = 4,
                    LevelId = structure.Level4Id,
                    DefinitionId = structure.Definition4Id
                },
                new CostAllocationStructureStep
                {
                    Order = 5,
                    LevelId = structure.Level5Id,
                    DefinitionId = structure.Definition5Id
                },
                new CostAllocationStructureStep
                {
                    Order = 6,
                    LevelId = structure.Level6Id,
                    DefinitionId = structure.Definition6Id
                },
                new CostAllocationStructureStep
                {
                    Order = 7,
                    LevelId = structure.Level7Id,
                    DefinitionId = structure.Definition7Id
                }
            };
        }
    }
}
