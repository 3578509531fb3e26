/*
 * Health check for the daily-use stock service: a weak check defers to the base health controller,
 * while a strong check calls the daily-use client for the customer and maps the result to a status
 * code.
 */
using System.Net;
using System.Web.Http;

using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Stock.DailyUse.Client;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
	public class StockDailyUseHealthController : HealthController
	{
		private readonly IStockDailyUseClientFactory _stockDailyUseClientFactory;

		public StockDailyUseHealthController(IStockDailyUseClientFactory stockDailyUseClientFactory)
		{
			_stockDailyUseClientFactory = stockDailyUseClientFactory;
		}

		public override IHttpActionResult Check([FromUri]bool strongCheck = false)
		{
			if (!strongCheck)
			{
				return base.Check(strongCheck);
			}

			// The client is created with two null arguments and the call blocks on Result; a null
			// customer gives 200, and any non-null result gives 417 ExpectationFailed.
			if (_stockDailyUseClientFactory.Create(null, null).GetCustomerAsync().Result == null)
			{
				return Ok();
			}

			return StatusCode(HttpStatusCode.ExpectationFailed);
		}
	}
}
