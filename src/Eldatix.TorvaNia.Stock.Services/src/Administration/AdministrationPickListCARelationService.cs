/*
 * Keeps a pick list's cost allocation set id in line with its CA relations. Add and Update copy
 * the set id of the relation's CA level onto the pick list. Both deletes clear the pick list's set
 * id when the relation being removed is its last one. Each override runs inside a unit of work
 * named after the class and operation, so the pick list write and the base relation change happen
 * within the same unit.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <inheritdoc cref="IAdministrationPickListCARelationService" />
    public class AdministrationPickListCARelationService : PickListCARelationService, IAdministrationPickListCARelationService
    {
        /// <summary>
        /// Used only to read and align the pick list and CA level that a relation points to.
        /// </summary>
        private readonly IPickListRepository _pickListRepository;
        private readonly ICostAllocationLevelRepository _caLevelRepository;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <inheritdoc cref="PickListCARelationService" />
        public AdministrationPickListCARelationService(
            IPickListCARelationRepository repository,
            IPickListRepository pickListRepository,
            ICostAllocationLevelRepository caLevelRepository,
            IUnitOfWorkConfigurator unitOfWorkConfigurator,
            ObjectCopier copier) : base(repository, copier)
        {
            _pickListRepository = pickListRepository;
            _caLevelRepository = caLevelRepository;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <inheritdoc cref="IPickListCARelationService.Add" />
        public override void Add(PickListCARelation item)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(AdministrationPickListCARelationService) + "." + nameof(Add)))
            {
                // The set id is aligned before the relation is stored. If the CA level belongs to
                // a set "S2" while the pick list holds "S1", the pick list is rewritten to "S2"
                // first.
                UpdateCostAllocationSet(item.PickListId, item.CALevelId);
                base.Add(item);
            }
        }

        /// <inheritdoc cref="IPickListCARelationService.Update" />
        public override bool Update(PickListCARelation item, string id)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(AdministrationPickListCARelationService) + "." + nameof(Update)))
            {
                UpdateCostAllocationSet(item.PickListId, item.CALevelId);
                return base.Update(item, id);
            }
        }

        /// <inheritdoc cref="IPickListCARelationService.Delete" />
        public override bool Delete(PickListCARelation item)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(AdministrationPickListCARelationService) + ".CARelation." + nameof(Delete)))
            {
                ClearCostAllocationSet(item.PickListId, item.Id);
                return base.Delete(item);
            }
        }

        /// <inheritdoc cref="IPickListCARelationService.Delete" />
        public override bool Delete(string id)
        {
            // The relation's pick list id is read before the relation is deleted, since it can't
            // be found afterwards. An unknown id yields null, and ClearCostAllocationSet then
            // returns without changes.
            var casetId = Repository.Get().Where(x => x.Id == id).Select(x => x.PickListId).FirstOrDefault();
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(AdministrationPickListCARelationService) + ".CARelation" + "ByID" + "." + nameof(Delete)))
            {
                ClearCostAllocationSet(casetId, id);
                return base.Delete(id);
            }
        }

        // When CARelation are deleted, check if current picklist has other CARelationship and clear CA Set when this is no other standard.
        private void ClearCostAllocationSet(string pickListId, string caRelationId)
        {
            // Without a pick list id there is no pick list whose set could be cleared.
            if (string.IsNullOrWhiteSpace(pickListId))
            {
                return;
            }

            // The relation being deleted still exists at this point, so it is excluded by id.
            // Otherwise the pick list would always seem to have another relation.
            var hasOtherCARelations = Repository.Get().Any(x => x.PickListId == pickListId && x.Id != caRelationId);
            if (!hasOtherCARelations)
            {
                var pickList = _pickListRepository.Get().Where(x => x.Id == pickListId).SingleOrDefault();
                // This also covers a missing pick list, and it skips the write when the set id is
                // already null.
                if (pickList?.CostAllocationSetId != null)
                {
                    pickList.CostAllocationSetId = null;
                    _pickListRepository.Update(pickList, pickList.Id);
                }
            }
        }

        // When CARelations are created, check the  new CA's setId and check if the pickList has alignment on CA Level passed, otherwise set proper Ca setId
        private void UpdateCostAllocationSet(string pickListId, string caLevelId)
        {
            var pickList = _pickListRepository.Get().Where(x => x.Id == pickListId).SingleOrDefault();
            // If no CA level matches, the default SetId value is used. The pick list is then set
            // to that value when it differs.
            var usedCostAllocationSetId = _caLevelRepository.Get().Where(x => x.Id == caLevelId).Select(x => x.SetId).FirstOrDefault();

            // The pick list is written only when its set id differs. A pick list that can't be
            // found is left alone.
            if (pickList != null && pickList.CostAllocationSetId != usedCostAllocationSetId)
            {
                pickList.CostAllocationSetId = usedCostAllocationSetId;
                _pickListRepository.Update(pickList, pickList.Id);
            }
        }
    }
}
