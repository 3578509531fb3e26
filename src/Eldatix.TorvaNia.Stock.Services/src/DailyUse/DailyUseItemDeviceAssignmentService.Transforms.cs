namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	using Eldatix.TorvaNia.Stock.DailyUse;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

	/// <summary>
	/// Represents an item device assignment service.
	/// </summary>
	public partial class DailyUseItemDeviceAssignmentService : StockEntityService<DailyUseItemDeviceAssignment>, IDailyUseItemDeviceAssignmentService
	{
		/// <summary>
		/// Transforms the view into an entity.
		/// </summary>
		/// <param name="view">Item device assignment view.</param>
		/// <returns>Item device assignment entity.</returns>
		public DailyUseItemDeviceAssignment Transform(ItemDeviceAssignmentView view)
		{
			// Each call builds a new entity, so the result is never the view object itself, and
			// nothing carries over between calls.
			var deviceAssignment = new DailyUseItemDeviceAssignment();

			// The copier decides which properties are filled; any it skips keep the entity's
			// constructor defaults.
			this._copier.CopyProperties(view, deviceAssignment);

			return deviceAssignment;
		}

		/// <summary>
		/// Transforms the entity into a view.
		/// </summary>
		/// <param name="assignment">Item device assignment entity.</param>
		/// <returns>Item device assignment view.</returns>
		public ItemDeviceAssignmentView Transform(DailyUseItemDeviceAssignment assignment)
		{
			// Each call builds a new view, which the same copier fills in the reverse direction.
			var assignmentView = new ItemDeviceAssignmentView();

			this._copier.CopyProperties(assignment, assignmentView);

			return assignmentView;
		}
	}
}
