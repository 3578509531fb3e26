/*
 * Manages pick lists on top of the shared entity service. It can move a partially picked list to
 * Completed once every item relation has been picked in full, reading relations from a second
 * repository and writing the list back through Update. A protected static helper checks that cost
 * allocation selections fit the ordered levels.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class PickListService : StockEntityService<PickList>, IPickListService
    {
        private readonly IPickListItemRelationRepository _pickListItemRelationRepository;

        public PickListService(IPickListRepository repository, IPickListItemRelationRepository pickListItemRelationRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            _pickListItemRelationRepository = pickListItemRelationRepository;
        }

        public bool CloseIfCompleted(string pickListId)
        {
            var pickList = Repository.Get().SingleOrDefault(x => x.Id == pickListId);
            if (pickList == null)
            {
                // An unknown id is logged against the current principal's customer and reported as
                // not closed.
                StockEventSource.AdministrationLog.UnableToCheckStatusOfPickList(Thread.CurrentPrincipal.GetCustomerId(), pickListId);
                return false;
            }
            // Only partially picked lists without fixed quantities are eligible; any other status,
            // including Completed, returns false.
            if (!pickList.FixedQuantities && pickList.Status == PickListStatus.PartiallyPicked)
            {
                // A relation with no picked quantity counts as uncovered, and All is true for an
                // empty set, so a partially picked list with no item relations is closed.
                var isSupplyCovered = _pickListItemRelationRepository.Get().Where(x => x.PickListId == pickListId).ToArray().All(relation =>
                                                                                                       relation.PickedQuantity != null &&
                                                                                                       relation.PickedQuantity >=
                                                                                                       relation.QuantityForPick);
                if (isSupplyCovered)
                {
                    pickList.Status = PickListStatus.Completed;
                    Update(pickList, pickList.Id);
                    return true;
                }
            }

            return false;
        }

        protected static bool AreRelationsValid(CostAllocationLevel[] levels, CostAllocationInstance[] instances,
            PickListCARelation[] caRelations)
        {
            // No selections or no levels count as valid; otherwise there must be exactly one
            // relation per level.
            if (caRelations == null || caRelations.Count() == 0 || levels == null)
            {
                return true;
            }
            if (caRelations.Count() != levels.Count())
            {
                return false;
            }

            // Holds the instance chosen at the previous configurable level; starting at null means
            // the first configurable level must match an instance whose ParentId is null.
            CostAllocationInstance instanceParent = null;
            for (int i = 0; i < levels.Count(); i++)
            {
                // Relations are matched to levels by position, so both arrays must be in the same
                // order.
                if (caRelations[i].CALevelId != levels[i].Id) return false;

                if (!string.IsNullOrEmpty(caRelations[i].CADefinitionId) &&
                    !levels[i].Definitions.Any(x => x.Id == caRelations[i].CADefinitionId) )
                {
                    return false;
                }

                //check value only for levels that allow custom value
                if (!string.IsNullOrEmpty(caRelations[i].CADefinitionId) && !string.IsNullOrEmpty(caRelations[i].Value))
                {
                    var customValueDefinition = levels[i].Definitions.FirstOrDefault(x => x.Id == caRelations[i].CADefinitionId && x.AllowCustomValue);
                    if (customValueDefinition == null)
                    {
                        return false;
                    }
                    // On a configurable level the custom-value definition also needs an instance
                    // under the current parent.
                    if (levels[i].Type == CostAllocationValueType.Configurable &&
                        (instances == null || !instances.Where(i => i.DefinitionId == customValueDefinition.Id).Any(instance => instance.ParentId == instanceParent?.Id)))
                    {
                        return false;
                    }
                }
                if (levels[i].IsRequired)
                {
                    // A required fixed level needs a typed Value; any other required level needs a
                    // chosen definition.
                    if (levels[i].Type == CostAllocationValueType.Fixed && string.IsNullOrEmpty(caRelations[i].Value) ||
                        levels[i].Type != CostAllocationValueType.Fixed && string.IsNullOrEmpty(caRelations[i].CADefinitionId))
                    {
                        return false; 
                    }
                }
                
                if(levels[i].Type == CostAllocationValueType.Configurable)
                {
                    if (instances == null || !instances.Any(x => x.DefinitionId == caRelations[i].CADefinitionId && x.ParentId == instanceParent?.Id))
                    {
                        return false;
                    }
                    // This walks down the instance tree: with configurable levels A and B and
                    // selections dA and dB, level A finds the root instance with definition dA,
                    // say id x, and level B then needs an instance with definition dB and ParentId
                    // x.
                    instanceParent = instances.FirstOrDefault(x => x.ParentId == instanceParent?.Id && x.DefinitionId == caRelations[i].CADefinitionId);
                }
            }
            return true;
        }
    }
}
