namespace Eldatix.TorvaNia.Purchase.Lookups
{
	/// <summary>
	/// Kind of an order template.
	/// </summary>
	public enum OrderTemplateType
	{
		Order,
		Invoice,
	}
}
