/*
 * Extends the daily-use entity service for serialized item instance comments with an Add that
 * takes the comment view.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseSerializedItemInstanceCommentService : IDailyUseEntityService<DailyUseSerializedItemInstanceComment, SerializedItemInstanceCommentView>
    {
        void Add(SerializedItemInstanceCommentView view);
    }
}
