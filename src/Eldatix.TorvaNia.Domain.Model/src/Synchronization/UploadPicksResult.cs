/*
 * Upload outcomes for picks, their cost allocations and their returned quantities.
 */
namespace Eldatix.TorvaNia.Domain.Model.Synchronization
{
    public sealed class UploadPicksResult
    {
        /// <summary>
        /// Initialized non-null but settable, unlike UploadEntitiesResult, so callers may replace
        /// it or set it to null.
        /// </summary>
        public UploadEntityResult PicksUploadResult { get; set; } = new UploadEntityResult();
        public UploadEntityResult PickCostAllocationsUploadResult { get; set; } = new UploadEntityResult();
        public UploadEntityResult ReturnedQuantitiesUploadResult { get; set; } = new UploadEntityResult();
    }
}
