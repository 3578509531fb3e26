/*
 * Consumes vending transactions against a master operation. Every overload takes a transaction id,
 * a master and the transactions. Each returns a read-only collection of the master's own type, so
 * picks yield picks and withdrawals yield withdrawals. The exception is the action restock
 * triplet, which yields item action views. Picks have a second overload that also carries a pick
 * list id.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending
{
	public interface IVendingTransactionService
	{
		IReadOnlyCollection<Pick> ConsumeTransactions(string transactionId, Pick masterPick, IReadOnlyCollection<VendingTransaction> transactions);

		IReadOnlyCollection<Pick> ConsumeTransactions(string transactionId, string pickListId, Pick masterPick, IReadOnlyCollection<VendingTransaction> transactions);

		IReadOnlyCollection<Return> ConsumeTransactions(string transactionId, Return masterReturn, IReadOnlyCollection<VendingTransaction> transactions);

		IReadOnlyCollection<Restock> ConsumeTransactions(string transactionId, Restock masterRestock, IReadOnlyCollection<VendingTransaction> transactions);

		IReadOnlyCollection<ItemActionView> ConsumeTransactions(string transactionId, ActionRestockTriplet masterRestock, IReadOnlyCollection<VendingTransaction> transactions);

		IReadOnlyCollection<Withdraw> ConsumeTransactions(string transactionId, Withdraw masterWithdraw, IReadOnlyCollection<VendingTransaction> transactions);
	}
}
