/*
 * Converts between ItemLocationAssignmentView and DailyUseItemLocationAssignment by copying
 * matching properties through the shared copier. It zeroes the quantity when the referenced item
 * is serialized, and stores entities through the base Add.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    public partial class DailyUseItemLocationAssignmentService: StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        public DailyUseItemLocationAssignment Transform(ItemLocationAssignmentView view)
        {
            // The item is looked up only so its serialization flag can decide the quantity after
            // copying.
            var item = _itemRepository.Get(view.ItemId);
            var locationAssignment = new DailyUseItemLocationAssignment();
            _copier.CopyProperties(view, locationAssignment);
            // A missing item leaves the copied quantity unchanged, while for a serialized item a
            // view quantity of 5 becomes 0.
            if (item?.IsSerialized == true)
            {
                locationAssignment.Quantity = 0;
            }
            return locationAssignment;
        }

        public ItemLocationAssignmentView Transform(DailyUseItemLocationAssignment assignment)
        {
            var view = new ItemLocationAssignmentView();
            _copier.CopyProperties(assignment, view);
            return view;
        }

        public DailyUseItemLocationAssignment AddOrUpdate(DailyUseItemLocationAssignment entity)
        {
            // The caller gets back the same instance that was passed to Add.
            Add(entity);
            return entity;
        }
    }
}
