/*
 * Kinds of flow transaction, numbered explicitly from zero to seven.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public enum FlowTransactionType
	{
		Pick = 0,
		Return = 1,
		Restock = 2,
		Inventory = 3,
		Withdraw = 4,
		Recycle = 5,
		Scrap = 6,
        Placement = 7
	}
}
