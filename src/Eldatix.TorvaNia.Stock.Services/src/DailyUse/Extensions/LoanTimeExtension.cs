/*
 * Returns loan-time periods only when the caller says loan time applies.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	public static class LoanTimeExtension
	{
		/// <summary>
		/// When hasLoanTime is false, both methods return null without touching loanTime.
		/// </summary>
		public static TimePeriod MaxAllowedPeriod(this LoanTime loanTime, bool hasLoanTime)
		{
			if (!hasLoanTime) { return null; }

			return loanTime.MaxAllowedTime;
		}

		public static TimePeriod AutoScrapPeriod(this LoanTime loanTime, bool hasLoanTime)
		{
			if (!hasLoanTime) { return null; }

			return loanTime.TimePeriodForTriggeringAutoScrap;
		}
	}
}
