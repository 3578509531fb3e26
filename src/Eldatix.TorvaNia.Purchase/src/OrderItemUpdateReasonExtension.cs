namespace Eldatix.TorvaNia.Purchase
{
	public static class OrderItemUpdateReasonExtension
	{
		/// <summary>
		/// Converts this OrderItemUpdateReason to its associated ExpectedDateChangeReason value
		/// </summary>
		/// <param name="itemUpdateReason">The OrderItemUpdateReason to convert to an ExpectedDateChangeReason</param>
		/// <returns>Associated ExpectedDateChangeReason for this OrderItemUpdateReason value</returns>
		public static ExpectedDateChangeReason ToExpectedDateChangeReason(this OrderItemUpdateReason itemUpdateReason)
		{
			// The member names differ between the two enums: ByErp maps to ByERPApi, and
			// ByB2BVendor maps to ByVendor.
			if (itemUpdateReason == OrderItemUpdateReason.ByErp)
				return ExpectedDateChangeReason.ByERPApi;

			if (itemUpdateReason == OrderItemUpdateReason.ByLeadTime)
				return ExpectedDateChangeReason.ByLeadTime;

			if (itemUpdateReason == OrderItemUpdateReason.ByB2BVendor)
				return ExpectedDateChangeReason.ByVendor;

			// Any reason not matched above maps to ByUser, including members added later to
			// OrderItemUpdateReason.
			return ExpectedDateChangeReason.ByUser;
		}
	}
}
