/*
 * Handles an OData action that records a batch of scraps. The batch is transformed by the scrap
 * service, every entity is validated, and the request stops with 400 before any entity is added if
 * one of them fails. The scraps are then added grouped by item, and after each group one item
 * notification is sent that carries the summed quantity, the current user name and the company
 * name from the single settings row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;

using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
	public class ScrapsController : ODataController
	{
		/// <summary>
		/// Keys read from the OData action parameters: the scrap list is required and the
		/// transaction id is optional.
		/// </summary>
		internal const string PostManyParameterName = "entities";
		internal const string TransactionIdParameterName = "transactionId";

		private readonly IScrapService _service;
		private readonly IScrapValidationService _validationService;
		private readonly IItemNotificationService _notificationService;
		private readonly ISettingsViewRepository _settings;

		public ScrapsController(IScrapService service, IScrapValidationService validationService, IItemNotificationService notificationService, ISettingsViewRepository settings)
		{
			_service = service;
			_validationService = validationService;
			_notificationService = notificationService;
			_settings = settings;
		}

		[HttpPost]
		public IHttpActionResult PostMany([FromBody]ODataActionParameters parameters)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			// The transaction id stays null when the caller does not send one and is passed on to
			// every Add in the batch.
			string transactionId = null;

			if (parameters.ContainsKey(TransactionIdParameterName))
			{
				transactionId = (string)parameters[TransactionIdParameterName];
			}

			var entities = ((IEnumerable<Scrap>)parameters[PostManyParameterName]).ToArray();
			var deviceId = Request.GetDeviceId();

			// Validation runs on the transformed entities, not on the posted ones, and these
			// transformed entities are the ones returned at the end.
			entities = _service.Transform(entities, deviceId).ToArray();

			foreach (var entity in entities)
			{
				var validationResult = _validationService.ValidateBeforeAdd(entity);

				if (validationResult.IsCritical)
				{
					return BadRequest(validationResult.ToString());
				}
			}

			// Single throws unless the settings repository yields exactly one row.
			var settings = _settings.Get().Single();

			// One notification per item id, for example scraps of item A with quantities 2 and 3
			// plus item B with quantity 1 give two notifications, with totals 5 and 1.
			foreach (var group in entities.GroupBy(x => x.ItemId))
			{
				foreach (var entity in group)
				{
					_service.Add(entity, transactionId);
				}

				_notificationService.SendEmailItemNotification(group.Key, deviceId, group.Sum(x => x.Quantity), null, "Scrap", Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
			}

			return Ok(entities);
		}
	}
}
