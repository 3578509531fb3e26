/*
 * OData controller for serialized item instances, built on the daily-use entity controller with
 * the Item type name as its resource. PostMany adds or updates a batch inside one read-committed
 * TransactionScope run through an execution strategy, and completes the scope only if every entity
 * passes validation. Overview and Filter are POST actions that read their inputs from OData action
 * parameters, and Patch builds a full view from the stored one plus the delta and passes it on to
 * the base Put.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
	public class SerializedItemsController : DailyUseEntityController<DailyUseSerializedItemInstance, SerializedItemInstance, SerializedItemInstanceView>
	{
		internal const string PostManyParameterName = "entities";
		internal const string OverviewParameterName = "instanceId";
		internal const string FilterParameterName = "filter";
		/// <summary>
		/// Resource name used by the base controller; it is the Item type name, not the serialized
		/// instance type.
		/// </summary>
		protected override string Resource { get { return typeof(Item).Name; } }

		private readonly ISerializedItemOverviewService _serializedItemOverviewService;
	    private readonly ObjectCopier _objectCopier;

		public SerializedItemsController(IDailyUseSerializedItemInstanceService service, IDailyUseSerializedItemInstanceValidationService validationService, ISerializedItemInstanceService serializedItemsService, ISerializedItemOverviewService serializedItemOverviewService, ObjectCopier objectCopier) : base(service, validationService, (ISerializedItemInstanceService)serializedItemsService)
		{
			_serializedItemOverviewService = serializedItemOverviewService;
			_objectCopier = objectCopier;
		}

		[HttpPost]
		public IHttpActionResult PostMany([FromBody]ODataActionParameters parameters)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			var entities = ((IEnumerable<SerializedItemInstanceView>)parameters[PostManyParameterName]).ToArray();
			// Read-committed isolation with the transaction manager's default timeout applies to
			// the whole batch.
			var options = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted, Timeout = TransactionManager.DefaultTimeout };
            var executionStrategy = new SuspendableSqlAzureExecutionStrategy();

			return executionStrategy.Execute<IHttpActionResult>(() =>
			{
				// Returning from inside the using block before Complete disposes the scope
				// uncompleted, so work enlisted in it for earlier entities in the batch is rolled
				// back.
				using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
				{
					var items = new System.Collections.Generic.List<SerializedItemInstanceView>();

					foreach (var entity in entities)
					{
						var domainEntity = Service.Transform(entity);

						// Validation is interleaved with the writes: entity n is validated only
						// after entities 1 to n-1 were passed to AddOrUpdate inside the scope.
						var validationResult = ValidationService.ValidateBeforeAdd(domainEntity);

						if (validationResult.IsCritical)
						{
							return BadRequest(validationResult.ToString());
						}

						// AddOrUpdate takes the original view, not the transformed domain entity
						// that was validated.
						var item = ((IDailyUseSerializedItemInstanceService)Service).AddOrUpdate(entity);
						items.Add(item);
					}

					scope.Complete();

					return Ok(items.ToArray());
				}
			});
		}

		[HttpPost]
		public SerializedItemInstanceOverview Overview([FromBody] ODataActionParameters parameters)
		{
			ModelState.ThrowIfNotValid();

			// The instance id parameter is required; its value is passed to the overview service
			// together with the request's device id.
			var instanceId = (string)parameters[OverviewParameterName];

			return _serializedItemOverviewService.Get(Request.GetDeviceId(), instanceId);
		}

		[HttpPost]
		[EnableQuery]
		public IQueryable<SerializedItemInstanceView> Filter([FromBody] ODataActionParameters parameters)
		{
			ModelState.ThrowIfNotValid();

			// When no filter parameter is sent, a null filter goes to the service.
			SerializedItemInstanceFilter filter = null;

			if (parameters.ContainsKey(FilterParameterName))
			{
				filter = (SerializedItemInstanceFilter)parameters[FilterParameterName];
			}

			return ((IDailyUseSerializedItemInstanceService)Service).GetEntitiesIncludedViews(Request.GetDeviceId(), filter);
		}

		[HttpPatch]
		public IHttpActionResult Patch([FromODataUri]string key, [FromBody] Delta<SerializedItemInstanceView> deltaEntity)
		{
			// SingleOrDefault throws if more than one view for this device has the key; when none
			// has it, the delta is applied to an empty view.
			var entity = Service.GetEntitiesViews(Request.GetDeviceId()).SingleOrDefault(x => x.Id == key);
		    var defd = new SerializedItemInstanceView();

		    if (entity != null)
		    {
		        // The stored values are copied into a fresh view so that properties missing from
		        // the delta keep their current values when Put replaces the whole entity.
		        _objectCopier.CopyProperties(entity, defd);
		    }

			deltaEntity.Patch(defd);

			return Put(key, defd);
		}
	}
}
